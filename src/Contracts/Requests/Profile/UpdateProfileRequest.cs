/*
 * Carries new first and last names only; the user id is not part of the request.
 */
using MediatR;
using TestMaker.Identity.Contracts.Responses.Profile;

namespace TestMaker.Identity.Contracts.Requests.Profile
{
    public class UpdateProfileRequest : IRequest<UpdateProfileResponse>
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }
    }
}
