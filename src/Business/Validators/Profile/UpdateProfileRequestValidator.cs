/*
 * Checks a profile update with the same name rules as registration: first and last name present
 * and at most 100 characters.
 */
using FluentValidation;
using TestMaker.Identity.Contracts.Requests.Profile;

namespace TestMaker.Identity.Business.Validators.Profile
{
    public class UpdateProfileRequestValidator : AbstractValidator<UpdateProfileRequest>
    {
        public UpdateProfileRequestValidator()
        {
            RuleFor(x => x.FirstName).NotEmpty().MaximumLength(100);
            RuleFor(x => x.LastName).NotEmpty().MaximumLength(100);
        }
    }
}
