/*
 * Reset-password result that adds no members to BaseResponse.
 */
using TestMaker.Framework.Web;

namespace TestMaker.Identity.Contracts.Responses.Password
{
    public class ResetPasswordResponse : BaseResponse
    {
        public ResetPasswordResponse()
        {
        }
    }
}
