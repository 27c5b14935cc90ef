/*
 * Empty MediatR request; it carries no data and yields a LogoutResponse.
 */
using MediatR;
using TestMaker.Identity.Contracts.Responses.Account;

namespace TestMaker.Identity.Contracts.Requests.Account
{
    public class LogoutRequest : IRequest<LogoutResponse>
    {
    }
}
