using FluentValidation;
using TestMaker.Identity.Contracts.Requests.Account;

namespace TestMaker.Identity.Business.Validators.Account
{
    public class LoginRequestValidator : AbstractValidator<LoginRequest>
    {
        public LoginRequestValidator()
        {
            // Only presence is checked, not format, so non-address user names like the system
            // admin's still pass.
            RuleFor(x => x.Email).NotEmpty();
            RuleFor(w => w.Password).NotEmpty();

        }
    }
}
