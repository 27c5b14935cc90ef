/*
 * Gives handlers the caller of the current HTTP request, read through the accessor each time a
 * property is read rather than cached.
 */
using System;
using System.Security.Claims;
using Microsoft.AspNetCore.Http;
using TestMaker.Security.Models;
using TestMaker.Security.Token;

namespace TestMaker.Security
{
    /// <summary>
    /// Reads the caller from the claims of the request's signed-in principal.
    /// </summary>
    public class SecurityContext : ISecurityContext
    {
        private readonly IHttpContextAccessor _httpContextAccessor;

        public SecurityContext(IHttpContextAccessor httpContextAccessor)
        {
            _httpContextAccessor = httpContextAccessor;
        }

        public UserAudienceModel CurrentUser
        {
            get
            {
                var principal = _httpContextAccessor.HttpContext?.User;
                // No context, no principal or an unauthenticated one all yield null.
                if (principal?.Identity?.IsAuthenticated != true)
                {
                    return null;
                }

                // Only id and company are filled; the principal must carry a companyId claim
                // holding a valid Guid, or Guid.Parse throws.
                return new UserAudienceModel
                {
                    Id = principal.FindFirstValue(ClaimTypes.NameIdentifier),
                    CompanyId = Guid.Parse(principal.FindFirstValue(JwtCustomClaimNames.CompanyId))
                };
            }
        }

        /// <summary>
        /// Null when there is no request or the address is unknown.
        /// </summary>
        public string RemoteIpAddress => _httpContextAccessor.HttpContext?.Connection.RemoteIpAddress?.ToString();
    }
}
