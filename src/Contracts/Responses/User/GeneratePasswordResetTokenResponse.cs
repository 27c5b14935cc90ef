/*
 * Carries the generated reset token, which is serialized into the response body.
 */
using TestMaker.Framework.Web;

namespace TestMaker.Identity.Contracts.Responses.User
{
    public class GeneratePasswordResetTokenResponse : BaseResponse
    {
        public string Token { get; set; }
    }
}
