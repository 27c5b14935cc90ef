/*
 * Checks a password reset: a well-formed e-mail, a reset token and a new password of at most 64
 * characters must all be present.
 */
using FluentValidation;
using TestMaker.Identity.Contracts.Requests.Password;

namespace TestMaker.Identity.Business.Validators.Password
{
    public class ResetPasswordRequestValidator : AbstractValidator<ResetPasswordRequest>
    {
        public ResetPasswordRequestValidator()
        {
            RuleFor(w => w.Email).EmailAddress().NotEmpty();
            RuleFor(w => w.Password).NotEmpty().MaximumLength(64);
            RuleFor(w => w.Token).NotEmpty();
        }
    }
}
