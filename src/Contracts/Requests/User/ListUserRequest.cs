/*
 * Paged user listing; Sort defaults to FirstName ascending, while Take defaults to 0, which its
 * validator rejects, so Take must always be sent.
 */
using MediatR;
using TestMaker.Framework.Web;
using TestMaker.Identity.Contracts.Responses.User;

namespace TestMaker.Identity.Contracts.Requests.User
{
    public class ListUserRequest : IPagedRequest, IRequest<ListUserResponse>
    {
        public int Skip { get; set; }

        public int Take { get; set; }

        public string Sort { get; set; } = "FirstName";

        public string Order { get; set; } = "asc";
    }
}
