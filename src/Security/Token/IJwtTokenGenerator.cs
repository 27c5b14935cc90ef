using System.Collections.Generic;
using System.Security.Claims;
using TestMaker.Security.Models;

namespace TestMaker.Security.Token
{
    public interface IJwtTokenGenerator
    {
        JwtTokenModel GenerateJwtToken(UserAudienceModel user);

        /// <summary>
        /// Issues a token again from the claims of a validated one.
        /// </summary>
        JwtTokenModel GenerateJwtToken(IEnumerable<Claim> claims);

        string GenerateRefreshToken();
    }
}
