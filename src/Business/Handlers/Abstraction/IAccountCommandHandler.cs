/*
 * Groups the MediatR handlers for register, login, refresh-token and logout requests, so one class
 * implements all four under one type.
 */
using MediatR;
using TestMaker.Identity.Contracts.Requests.Account;
using TestMaker.Identity.Contracts.Responses.Account;

namespace TestMaker.Identity.Business.Handlers.Abstraction
{
    public interface IAccountCommandHandler :
        IRequestHandler<RegisterRequest, RegisterResponse>,
        IRequestHandler<LoginRequest, LoginResponse>,
        IRequestHandler<RefreshTokenRequest, RefreshTokenResponse>,
        IRequestHandler<LogoutRequest, LogoutResponse>
    {
    }
}
