/*
 * Handlers find the user from the current HTTP request's principal through UserManager, edit that
 * entity in place and save it through the same manager. Both throw ResourceNotFoundException when
 * no stored user matches the principal. Results come back as response objects with a Succeeded
 * flag. The profile path maps the saved entity to UserModel with Mapster, while the mail path
 * returns Identity's error descriptions on failure or an e-mail confirmation token on success.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using TestMaker.Identity.Business.Handlers.Abstraction;
using TestMaker.Identity.Contracts.Models.Account;
using TestMaker.Identity.Contracts.Requests.Profile;
using TestMaker.Identity.Contracts.Responses.Profile;
using Mapster;
using TestMaker.Framework.Exceptions;
using TestMaker.Identity.Persistence.Entities;

namespace TestMaker.Identity.Business.Handlers.Command
{
    /// <summary>
    /// Updates the signed-in user's own name and e-mail; the target user is always the caller, so no
    /// user id is taken from the request.
    /// </summary>
    public class ProfileCommandHandler : IProfileCommandHandler
    {
        private readonly UserManager<TestMakerUserEntity> _userManager;
        private readonly IHttpContextAccessor _contextAccessor;

        public ProfileCommandHandler
        (
            UserManager<TestMakerUserEntity> userManager,
            IHttpContextAccessor contextAccessor
        )
        {
            _userManager = userManager;
            _contextAccessor = contextAccessor;
        }

        public async Task<UpdateProfileResponse> Handle(UpdateProfileRequest request, CancellationToken cancellationToken)
        {
            // GetUserAsync reads the user id claim from the principal and loads that user, so
            // HttpContext must be present and this handler only works inside a request.
            var user = await _userManager.GetUserAsync(_contextAccessor.HttpContext.User);
            if (user is null)
            {
                throw new ResourceNotFoundException("User not found.");
            }

            // Only the two name fields change here; the address is changed by the
            // ChangeMailRequest handler.
            user.FirstName = request.FirstName;
            user.LastName = request.LastName;

            await _userManager.UpdateAsync(user);

            // Data is mapped from the entity after its in-memory edits, so it carries the new
            // names.
            var responseModel = new UpdateProfileResponse
            {
                Data = user.Adapt<UserModel>(),
                Succeeded = true
            };

            return responseModel;
        }

        public async Task<ChangeMailResponse> Handle(ChangeMailRequest request, CancellationToken cancellationToken)
        {
            var user = await _userManager.GetUserAsync(_contextAccessor.HttpContext.User);
            if (user is null)
            {
                throw new ResourceNotFoundException("User not found.");
            }

            // The new address is stored unconfirmed; the token confirms it.
            var result = await _userManager.SetEmailAsync(user, request.NewMail);
            // On failure each IdentityError's Description goes into Errors and no token is issued;
            // for example, a duplicate address is refused when unique e-mails are required.
            if (!result.Succeeded)
            {
                return new ChangeMailResponse
                {
                    Errors = result.Errors.Select(w => w.Description).ToArray(),
                    Message = "Email change failed",
                    Succeeded = false
                };
            }

            // The token is generated only after SetEmailAsync, because that call refreshes the
            // security stamp and would invalidate a token made earlier.
            return new ChangeMailResponse
            {
                EmailVerificationToken = await _userManager.GenerateEmailConfirmationTokenAsync(user),
                Succeeded = true
            };
        }
    }
}
