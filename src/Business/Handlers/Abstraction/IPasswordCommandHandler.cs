/*
 * Groups the MediatR handlers for resetting and changing a password, so one class implements both
 * request types.
 */
using MediatR;
using TestMaker.Identity.Contracts.Requests.Password;
using TestMaker.Identity.Contracts.Responses.Password;

namespace TestMaker.Identity.Business.Handlers.Abstraction
{
    public interface IPasswordCommandHandler :
        IRequestHandler<ResetPasswordRequest, ResetPasswordResponse>,
        IRequestHandler<ChangePasswordRequest, ChangePasswordResponse>
    {
    }
}
