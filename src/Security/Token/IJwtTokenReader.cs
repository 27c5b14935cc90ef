using System.Security.Claims;

namespace TestMaker.Security.Token
{
    public interface IJwtTokenReader
    {
        /// <summary>
        /// Validates signature, issuer and audience but not lifetime; throws SecurityTokenException
        /// for a token that does not validate.
        /// </summary>
        ClaimsPrincipal GetPrincipalFromExpiredToken(string token);
    }
}
