/*
 * Pairs a user with both tokens and their expiry times; the tokens themselves are left out of JSON
 * output, while only the access-token expiry may be null.
 */
using System;
using System.Text.Json.Serialization;

namespace TestMaker.Identity.Contracts.Models.Account
{
    public class UserWithTokenModel
    {
        public UserModel User { get; set; }

        [JsonIgnore]
        public string Token { get; set; }

        [JsonIgnore]
        public string RefreshToken { get; set; }

        public DateTime? TokenExpires { get; set; }

        public DateTime RefreshTokenExpires { get; set; }
    }
}
