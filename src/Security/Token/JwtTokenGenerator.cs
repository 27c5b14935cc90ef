/*
 * Builds signed access tokens and refresh tokens from the JwtConfig. The user overload turns the
 * user's fields into claims and hands them to the claims overload, which alone signs, so both
 * paths share one lifetime, issuer, audience and key.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using Microsoft.IdentityModel.Tokens;
using TestMaker.Security.Models;

namespace TestMaker.Security.Token
{
    /// <summary>
    /// Issues HMAC-SHA256 signed JWTs and random refresh tokens.
    /// </summary>
    public class JwtTokenGenerator : IJwtTokenGenerator
    {
        // Each token sets these for itself, so they are not carried over from the token it replaces.
        private static readonly string[] OwnClaimNames =
        {
            JwtRegisteredClaimNames.Iss, JwtRegisteredClaimNames.Aud, JwtRegisteredClaimNames.Exp,
            JwtRegisteredClaimNames.Nbf, JwtRegisteredClaimNames.Iat
        };

        private readonly JwtConfig _jwtConfig;

        public JwtTokenGenerator(JwtConfig jwtConfig)
        {
            _jwtConfig = jwtConfig;
        }

        public JwtTokenModel GenerateJwtToken(UserAudienceModel user)
        {
            // Every field becomes a claim, so none of Id, UserName, Email, FirstName, LastName or
            // ClientId may be null; Claim's constructor refuses a null value.
            return GenerateJwtToken(new[]
            {
                new Claim(ClaimTypes.NameIdentifier, user.Id),
                new Claim(ClaimTypes.Name, user.UserName),
                new Claim(ClaimTypes.Email, user.Email),
                new Claim(ClaimTypes.GivenName, user.FirstName),
                new Claim(ClaimTypes.Surname, user.LastName),
                new Claim(JwtCustomClaimNames.ClientId, user.ClientId),
                new Claim(JwtCustomClaimNames.CompanyId, user.CompanyId.ToString())
            });
        }

        public JwtTokenModel GenerateJwtToken(IEnumerable<Claim> claims)
        {
            // Taken once so the returned Expires equals the token's exp; with ExpiresInMinutes 15,
            // a token made at 10:00 UTC expires at 10:15.
            var expires = DateTime.UtcNow.AddMinutes(_jwtConfig.ExpiresInMinutes);
            var handler = new JwtSecurityTokenHandler();
            // Claims from an earlier token lose their issuer, audience and time claims here, and
            // the descriptor sets fresh ones.
            var token = handler.CreateJwtSecurityToken(new SecurityTokenDescriptor
            {
                Subject = new ClaimsIdentity(claims.Where(w => !OwnClaimNames.Contains(w.Type))),
                Issuer = _jwtConfig.Issuer,
                Audience = _jwtConfig.Audience,
                Expires = expires,
                SigningCredentials = new SigningCredentials(
                    new SymmetricSecurityKey(Encoding.UTF8.GetBytes(_jwtConfig.Key)), SecurityAlgorithms.HmacSha256)
            });

            return new JwtTokenModel
            {
                Token = handler.WriteToken(token),
                Expires = expires
            };
        }

        public string GenerateRefreshToken()
        {
            // 64 random bytes from the system generator give an 88-character Base64 string: 86
            // characters plus two '=' padding.
            return Convert.ToBase64String(RandomNumberGenerator.GetBytes(64));
        }
    }
}
