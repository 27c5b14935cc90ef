/*
 * Turns a token string back into its claims principal for refreshing. The signature must match the
 * configured key and algorithm, and issuer and audience must match, but expiry is not checked.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using Microsoft.IdentityModel.Tokens;

namespace TestMaker.Security.Token
{
    /// <summary>
    /// Reads a token issued by JwtTokenGenerator, also after it has expired.
    /// </summary>
    public class JwtTokenReader : IJwtTokenReader
    {
        private readonly JwtConfig _jwtConfig;

        public JwtTokenReader(JwtConfig jwtConfig)
        {
            _jwtConfig = jwtConfig;
        }

        public ClaimsPrincipal GetPrincipalFromExpiredToken(string token)
        {
            // Only HMAC-SHA256 is accepted, the algorithm the generator signs with.
            var parameters = new TokenValidationParameters
            {
                IssuerSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(_jwtConfig.Key)),
                ValidAlgorithms = new[] { SecurityAlgorithms.HmacSha256 },
                ValidIssuer = _jwtConfig.Issuer,
                ValidAudience = _jwtConfig.Audience,
                ValidateLifetime = false
            };

            try
            {
                return new JwtSecurityTokenHandler().ValidateToken(token, parameters, out _);
            }
            catch (Exception exception)
            {
                // Any failure, whatever its type, is rethrown as SecurityTokenException, which the
                // exception filter answers with 401.
                throw new SecurityTokenException("Invalid token", exception);
            }
        }
    }
}
