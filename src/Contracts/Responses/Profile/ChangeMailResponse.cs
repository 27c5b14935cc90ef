/*
 * Change-email result whose verification token is left out of JSON output by System.Text.Json.
 */
using System.Text.Json.Serialization;
using TestMaker.Framework.Web;

namespace TestMaker.Identity.Contracts.Responses.Profile
{
    public class ChangeMailResponse : BaseResponse
    {
        [JsonIgnore]
        public string EmailVerificationToken { get; set; }
    }
}
