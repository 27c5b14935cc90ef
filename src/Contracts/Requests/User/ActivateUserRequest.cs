/*
 * Names by id the user to activate; yields an ActivateUserResponse.
 */
using MediatR;
using TestMaker.Identity.Contracts.Responses.User;

namespace TestMaker.Identity.Contracts.Requests.User
{
    public class ActivateUserRequest : IRequest<ActivateUserResponse>
    {
        public string UserId { get; set; }
    }
}
