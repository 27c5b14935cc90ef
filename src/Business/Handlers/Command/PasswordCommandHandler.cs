/*
 * Sets passwords through UserManager in two ways: a reset that consumes a token, such as the one
 * returned at registration, and a change that needs the old password. A successful reset also
 * activates a waiting user and records the password date, and an unknown email still gets a
 * success reply. A change verifies the old password, then creates and at once uses a reset token
 * to set the new one.
 */
using MediatR;
using Microsoft.AspNetCore.Identity;
using TestMaker.Framework.Exceptions;
using TestMaker.Identity.Business.Handlers.Abstraction;
using TestMaker.Identity.Contracts.Requests.Password;
using TestMaker.Identity.Contracts.Responses.Password;
using TestMaker.Identity.Persistence.Entities;

namespace TestMaker.Identity.Business.Handlers.Command;

public class PasswordCommandHandler : IPasswordCommandHandler
{
    private readonly UserManager<TestMakerUserEntity> _userManager;

    public PasswordCommandHandler(UserManager<TestMakerUserEntity> userManager)
    {
        _userManager = userManager;
    }

    public async Task<ResetPasswordResponse> Handle(ResetPasswordRequest request, CancellationToken cancellationToken)
    {
        var user = await _userManager.FindByEmailAsync(request.Email!);

        if (user == null) //don't want user names to be enumerated
        {
            return new ResetPasswordResponse
            {
                Succeeded = true
            };
        }


        // ResetPasswordAsync checks the token against this user and runs the password validators;
        // a bad token or a weak password ends in result.Errors.
        var result = await _userManager.ResetPasswordAsync(user, request.Token, request.Password!);

        if (result.Succeeded)
        {
            // A passive user stays passive; only an admin's activation makes it active again.
            if (user.Status != UserStatus.Passive)
            {
                user.Status = UserStatus.Active;
                user.LastStatusChangeDate = DateTime.UtcNow;
            }
            // The password date is recorded on every successful reset, whatever the status.
            user.SetPasswordDate = DateTime.UtcNow;

            // The status and date are written in this separate update, after ResetPasswordAsync
            // has already stored the new password.
            await _userManager.UpdateAsync(user);

            return new ResetPasswordResponse
            {
                Succeeded = true
            };
        }

        return new ResetPasswordResponse
        {
            Errors = result.Errors.Select(w => w.Description).ToArray(),
            Succeeded = false,
            Message = "Reset password failed"
        };
    }

    public async Task<ChangePasswordResponse> Handle(ChangePasswordRequest request, CancellationToken cancellationToken)
    {
        // An empty user id throws, while an unknown user id below only returns a failure response.
        if (string.IsNullOrEmpty(request.UserId))
        {
            throw new RequestNotValidatedException("Request does not contain user id.");
        }

        var user = await _userManager.FindByIdAsync(request.UserId);

        if (user == null)
        {
            return new ChangePasswordResponse
            {
                Message = "User not found",
                Succeeded = false,
            };
        }

        var passwordCheck = await _userManager.CheckPasswordAsync(user, request.OldPassword!);

        if (!passwordCheck)
        {
            return new ChangePasswordResponse
            {
                Message = "Old password was wrong",
                Succeeded = false,
            };
        }

        // The old password has been verified above, so a reset token generated here and used at
        // once sets the new password; unlike a reset, status and SetPasswordDate are left
        // unchanged.
        var passwordResetToken = await _userManager.GeneratePasswordResetTokenAsync(user);
        var changePasswordResult = await _userManager.ResetPasswordAsync(user, passwordResetToken, request.NewPassword!);

        if (changePasswordResult.Succeeded)
        {
            return new ChangePasswordResponse
            {
                Succeeded = true
            };
        }

        return new ChangePasswordResponse
        {
            Errors = changePasswordResult.Errors.Select(w => w.Description).ToArray(),
            Succeeded = false,
            Message = "Password change failed"
        };
    }
}
