/*
 * Returns both tokens, hidden from JSON output, and their expiry times, which are serialized; only
 * the access-token expiry is nullable.
 */
using System;
using System.Text.Json.Serialization;
using TestMaker.Framework.Web;

namespace TestMaker.Identity.Contracts.Responses.Account
{
    public class RefreshTokenResponse : BaseResponse
    {
        [JsonIgnore]
        public string Token { get; set; }

        public DateTime? TokenExpires { get; set; }

        [JsonIgnore]
        public string RefreshToken { get; set; }

        public DateTime RefreshTokenExpires { get; set; }
    }
}
