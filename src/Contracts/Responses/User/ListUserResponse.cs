/*
 * Paged list of UserModel items returned by the user listing endpoint.
 */
using TestMaker.Framework.Web;
using TestMaker.Identity.Contracts.Models.Account;

namespace TestMaker.Identity.Contracts.Responses.User
{
    public class ListUserResponse : BasePagedResponse<UserModel>
    {
    }
}
