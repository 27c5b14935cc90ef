/*
 * Checks paging: Skip must be zero or more and Take at least one, so Skip 0 with Take 0 fails;
 * Sort and Order go unchecked.
 */
using FluentValidation;
using TestMaker.Identity.Contracts.Requests.User;

namespace TestMaker.Identity.Business.Validators.User
{
    public class ListUserRequestValidator : AbstractValidator<ListUserRequest>
    {
        public ListUserRequestValidator()
        {
            RuleFor(w => w.Skip).GreaterThanOrEqualTo(0);
            RuleFor(w => w.Take).GreaterThan(0);
        }
    }
}
