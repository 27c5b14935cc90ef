/*
 * Carries both tokens for a refresh; JsonIgnore means System.Text.Json never fills them from a
 * body, so they must be set in code.
 */
using System.Text.Json.Serialization;
using MediatR;
using TestMaker.Identity.Contracts.Responses.Account;

namespace TestMaker.Identity.Contracts.Requests.Account
{
    public class RefreshTokenRequest : IRequest<RefreshTokenResponse>
    {
        [JsonIgnore]
        public string Token { get; set; }
        
        [JsonIgnore]
        public string RefreshToken { get; set; }
    }
}
