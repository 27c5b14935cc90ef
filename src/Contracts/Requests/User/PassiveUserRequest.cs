/*
 * Names by id the user to mark passive; yields a PassiveUserResponse.
 */
using MediatR;
using TestMaker.Identity.Contracts.Responses.User;

namespace TestMaker.Identity.Contracts.Requests.User
{
    public class PassiveUserRequest : IRequest<PassiveUserResponse>
    {
        public string UserId { get; set; }
    }
}
