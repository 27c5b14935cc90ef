/*
 * Rejects a refresh request unless both the access token and the refresh token are non-empty.
 */
using FluentValidation;
using TestMaker.Identity.Contracts.Requests.Account;

namespace TestMaker.Identity.Business.Validators.Account
{
    public class RefreshTokenRequestValidator : AbstractValidator<RefreshTokenRequest>
    {
        public RefreshTokenRequestValidator()
        {
            RuleFor(w => w.Token).NotEmpty();
            RuleFor(w => w.RefreshToken).NotEmpty();
        }
    }
}
