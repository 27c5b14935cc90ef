/*
 * Groups the MediatR handlers for updating a profile and changing its mail address into one type
 * to implement.
 */
using MediatR;
using TestMaker.Identity.Contracts.Requests.Profile;
using TestMaker.Identity.Contracts.Responses.Profile;

namespace TestMaker.Identity.Business.Handlers.Abstraction
{
    public interface IProfileCommandHandler :
        IRequestHandler<UpdateProfileRequest, UpdateProfileResponse>,
        IRequestHandler<ChangeMailRequest, ChangeMailResponse>
    {
    }
}
