/*
 * Changes the status of users in the caller's own company, or issues them a password-reset token.
 * Each lookup filters by both the target id and the CompanyId of ISecurityContext's current user,
 * so an id from another company counts as not found and raises ResourceNotFoundException. Status
 * changes follow a small state machine over UserStatus: any non-Passive user can be made Passive,
 * and only a Passive user can go back to Active. Expected refusals come back as responses with
 * Succeeded false and a Message rather than as exceptions.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.AspNetCore.Identity;
using TestMaker.Identity.Persistence.Entities;
using TestMaker.Security;
using TestMaker.Identity.Contracts.Requests.User;
using TestMaker.Identity.Business.Handlers.Abstraction;
using TestMaker.Identity.Contracts.Responses.User;
using TestMaker.Framework.Exceptions;

namespace TestMaker.Identity.Business.Handlers.Command
{
    public class UserCommandHandler : IUserCommandHandler
    {
        private readonly UserManager<TestMakerUserEntity> _userManager;
        private readonly ISecurityContext _securityContext;

        public UserCommandHandler(UserManager<TestMakerUserEntity> userManager,
            ISecurityContext securityContext)
        {
            // Missing dependencies fail at construction, not at the first request.
            _userManager = userManager ?? throw new ArgumentNullException(nameof(userManager));
            _securityContext = securityContext ?? throw new ArgumentNullException(nameof(securityContext));
        }

        public async Task<PassiveUserResponse> Handle(PassiveUserRequest request, CancellationToken cancellationToken)
        {
            var user = await GetUser(request.UserId, cancellationToken);

            // A repeated request is refused rather than silently accepted, so the caller can tell
            // nothing changed.
            if (user.Status == UserStatus.Passive)
            {
                return new PassiveUserResponse
                {
                    Message = "User already passive",
                    Succeeded = false
                };
            }

            // Every other status reaches this line, including WaitingForSetPassword and Unknown.
            user.Status = UserStatus.Passive;

            await _userManager.UpdateAsync(user);

            return new PassiveUserResponse();
        }

        private async Task<TestMakerUserEntity> GetUser(string userId, CancellationToken cancellationToken = default)
        {
            // The company filter comes from the current user, not the request, so a request can
            // only reach users of the caller's own company; EF Core runs the filter in the
            // database.
            var user = await _userManager.Users.FirstOrDefaultAsync(w => w.CompanyId == _securityContext.CurrentUser.CompanyId && w.Id == userId, cancellationToken);

            if (user is null)
            {
                throw new ResourceNotFoundException("User not found");
            }

            return user;
        }

        public async Task<ActivateUserResponse> Handle(ActivateUserRequest request, CancellationToken cancellationToken)
        {
            var user = await GetUser(request.UserId, cancellationToken);

            if (user.Status == UserStatus.Active)
            {
                return new ActivateUserResponse
                {
                    Message = "User already active",
                    Succeeded = false
                };
            }

            // This check comes before the generic not-passive branch, so a user still waiting to
            // set a password gets its own message.
            if (user.Status == UserStatus.WaitingForSetPassword)
            {
                return new ActivateUserResponse
                {
                    Message = "User hasn't defined a password yet.",
                    Succeeded = false
                };
            }

            // The only values left here are Unknown or other non-Passive values, and they are
            // refused too; only Passive reaches the update.
            if (user.Status != UserStatus.Passive)
            {
                return new ActivateUserResponse
                {
                    Message = "User is not passive",
                    Succeeded = false
                };
            }

            user.Status = UserStatus.Active;

            await _userManager.UpdateAsync(user);

            return new ActivateUserResponse();
        }

        public async Task<GeneratePasswordResetTokenResponse> Handle(GeneratePasswordResetTokenRequest request, CancellationToken cancellationToken)
        {
            // This is the same company-scoped lookup as GetUser, but the not-found message
            // includes the requested id.
            var user = await _userManager
                .Users
                .FirstOrDefaultAsync(w => w.Id == request.UserId
                    && w.CompanyId == _securityContext.CurrentUser.CompanyId, cancellationToken);

            if (user is null)
            {
                throw new ResourceNotFoundException("User not found with id: " + request.UserId);
            }

            // Unlike the status handlers, this issues a token whatever the user's Status is.
            var token = await _userManager.GeneratePasswordResetTokenAsync(user);

            // A blank token is reported as a generic failure instead of being returned.
            if (string.IsNullOrWhiteSpace(token))
            {
                return new GeneratePasswordResetTokenResponse
                {
                    Message = "An error occurred. Please try again later.",
                    Succeeded = false
                };
            }

            return new GeneratePasswordResetTokenResponse
            {
                Token = token
            };
        }
    }
}
