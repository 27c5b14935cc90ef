using FluentValidation;
using TestMaker.Identity.Contracts.Requests.Account;

namespace TestMaker.Identity.Business.Validators.Account
{
    public class LoginRequestValidator : AbstractValidator<LoginRequest>
    {
        public LoginRequestValidator()
        {
            // Only presence is checked, not format; the built-in accounts sign in with their e-mail.
            RuleFor(x => x.Email).NotEmpty();
            RuleFor(w => w.Password).NotEmpty();

        }
    }
}
