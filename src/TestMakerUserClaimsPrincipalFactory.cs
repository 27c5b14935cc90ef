using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Options;
using TestMaker.Identity.Persistence.Entities;
using TestMaker.Security.Token;

namespace TestMaker.Identity
{
    /// <summary>
    /// Adds the user's company to the claims of the sign-in cookie, beside Identity's id, name and
    /// roles, so that the security context can read it.
    /// </summary>
    public class TestMakerUserClaimsPrincipalFactory : UserClaimsPrincipalFactory<TestMakerUserEntity, IdentityRole>
    {
        public TestMakerUserClaimsPrincipalFactory(
            UserManager<TestMakerUserEntity> userManager,
            RoleManager<IdentityRole> roleManager,
            IOptions<IdentityOptions> options)
            : base(userManager, roleManager, options)
        {
        }

        protected override async Task<ClaimsIdentity> GenerateClaimsAsync(TestMakerUserEntity user)
        {
            var identity = await base.GenerateClaimsAsync(user);
            identity.AddClaim(new Claim(JwtCustomClaimNames.CompanyId, user.CompanyId.ToString()));

            return identity;
        }
    }
}
