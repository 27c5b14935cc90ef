/*
 * Names the MediatR handler that answers a request for the list of users.
 */
using MediatR;
using TestMaker.Identity.Contracts.Requests.User;
using TestMaker.Identity.Contracts.Responses.User;

namespace TestMaker.Identity.Business.Handlers.Abstraction
{
    public interface IUserRequestHandler :
        IRequestHandler<ListUserRequest, ListUserResponse>
    {
    }
}
