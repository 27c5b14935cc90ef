/*
 * MediatR request carrying e-mail and password; sending it yields a LoginResponse.
 */
using MediatR;
using TestMaker.Identity.Contracts.Responses.Account;

namespace TestMaker.Identity.Contracts.Requests.Account
{
    public class LoginRequest : IRequest<LoginResponse>
    {
        public string Email { get; set; }

        public string Password { get; set; }
    }
}
