/*
 * Names by id the user for whom a password reset token is wanted.
 */
using MediatR;
using TestMaker.Identity.Contracts.Responses.User;

namespace TestMaker.Identity.Contracts.Requests.User
{
    public class GeneratePasswordResetTokenRequest : IRequest<GeneratePasswordResetTokenResponse>
    {
        public string UserId { get; set; }
    }
}
