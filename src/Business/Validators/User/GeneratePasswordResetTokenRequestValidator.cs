/*
 * Rejects a reset-token request with a null or empty user id; the id's format is not checked.
 */
using FluentValidation;
using TestMaker.Identity.Contracts.Requests.User;

namespace TestMaker.Identity.Business.Validators.User
{
    public class GeneratePasswordResetTokenRequestValidator : AbstractValidator<GeneratePasswordResetTokenRequest>
    {
        public GeneratePasswordResetTokenRequestValidator()
        {
            RuleFor(w => w.UserId).NotEmpty();
        }
    }
}
