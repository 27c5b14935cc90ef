/*
 * Carries only the new address, with no user id field.
 */
using MediatR;
using TestMaker.Identity.Contracts.Responses.Profile;

namespace TestMaker.Identity.Contracts.Requests.Profile
{
    public class ChangeMailRequest : IRequest<ChangeMailResponse>
    {
        public string NewMail { get; set; }
    }
}
