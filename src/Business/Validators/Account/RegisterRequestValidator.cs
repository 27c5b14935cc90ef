/*
 * Checks a registration request: both names must be present and at most 100 characters, and the
 * e-mail well formed and at most 255; CompanyId goes unchecked.
 */
using FluentValidation;
using TestMaker.Identity.Contracts.Requests.Account;

namespace TestMaker.Identity.Business.Validators.Account
{
    public class RegisterRequestValidator : AbstractValidator<RegisterRequest>
    {
        public RegisterRequestValidator()
        {
            RuleFor(x => x.FirstName).NotEmpty().MaximumLength(100);
            RuleFor(x => x.LastName).NotEmpty().MaximumLength(100);
            RuleFor(x => x.Email).EmailAddress().NotEmpty().MaximumLength(255);
        }
    }
}
