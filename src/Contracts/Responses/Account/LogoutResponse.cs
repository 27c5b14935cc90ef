/*
 * Logout result adding no members; on success the controller deletes the cookies.
 */
using TestMaker.Framework.Web;

namespace TestMaker.Identity.Contracts.Responses.Account
{
    public class LogoutResponse : BaseResponse
    {
        public LogoutResponse()
        {
        }
    }
}
