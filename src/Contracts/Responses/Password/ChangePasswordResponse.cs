/*
 * Change-password result that adds no members to BaseResponse.
 */
using TestMaker.Framework.Web;

namespace TestMaker.Identity.Contracts.Responses.Password
{
    public class ChangePasswordResponse : BaseResponse
    {
        public ChangePasswordResponse()
        {
        }
    }
}
