/*
 * Checks a password change: the new password must be present and at most 64 characters, and the
 * old password present.
 */
using FluentValidation;
using TestMaker.Identity.Contracts.Requests.Password;

namespace TestMaker.Identity.Business.Validators.Password
{
    public class ChangePasswordRequestValidator : AbstractValidator<ChangePasswordRequest>
    {
        public ChangePasswordRequestValidator()
        {
            RuleFor(w => w.NewPassword).NotEmpty().MaximumLength(64);
            // Comparing against NewPassword rejects a change that keeps the same password.
            RuleFor(w => w.OldPassword).NotEmpty().NotEqual(w => w.NewPassword);
        }
    }
}
