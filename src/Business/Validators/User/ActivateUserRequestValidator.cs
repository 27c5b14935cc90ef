/*
 * Rejects an activation request with a null or empty user id; the id's format is not checked.
 */
using FluentValidation;
using TestMaker.Identity.Contracts.Requests.User;

namespace TestMaker.Identity.Business.Validators.User
{
    public class ActivateUserRequestValidator : AbstractValidator<ActivateUserRequest>
    {
        public ActivateUserRequestValidator()
        {
            RuleFor(w => w.UserId).NotEmpty();
        }
    }
}
