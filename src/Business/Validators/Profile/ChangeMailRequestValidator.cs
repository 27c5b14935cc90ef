/*
 * Rejects an e-mail change unless the new address is present and well formed; no length limit
 * applies.
 */
using FluentValidation;
using TestMaker.Identity.Contracts.Requests.Profile;

namespace TestMaker.Identity.Business.Validators.Profile
{
    public class ChangeMailRequestValidator : AbstractValidator<ChangeMailRequest>
    {
        public ChangeMailRequestValidator()
        {
            RuleFor(w => w.NewMail).NotEmpty().EmailAddress();
        }
    }
}
