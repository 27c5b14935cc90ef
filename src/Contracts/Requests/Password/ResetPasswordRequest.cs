/*
 * Carries the e-mail, reset token and new password; its validator requires all three.
 */
using MediatR;
using TestMaker.Identity.Contracts.Responses.Password;

namespace TestMaker.Identity.Contracts.Requests.Password
{
    public class ResetPasswordRequest : IRequest<ResetPasswordResponse>
    {
        public string Password { get; set; }
        public string Email { get; set; }
        public string Token { get; set; }
    }
}
