/*
 * Creates the four roles and the two default accounts through ASP.NET Core Identity's role and
 * user managers when they are missing. SeedAsync creates the roles first, so each new account's
 * role already exists when it is assigned. Roles are checked by name and users by email, so
 * running the seeder again on a seeded database adds nothing. The passwords come from
 * IdentityConfig.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;
using TestMaker.Identity.Persistence.Entities;
using TestMaker.Identity.Config;
using TestMaker.Identity.Constants;

namespace TestMaker.Identity.Seeding
{
    public class IdentitySeeder : IIdentitySeeder
    {
        private readonly RoleManager<IdentityRole> _roleManager;
        private readonly UserManager<TestMakerUserEntity> _userManager;
        private readonly IdentityConfig _identityConfig;

        public IdentitySeeder(
            RoleManager<IdentityRole> roleManager,
            UserManager<TestMakerUserEntity> userManager,
            IdentityConfig identityConfig)
        {
            // Each dependency is checked here, so a missing registration fails at construction
            // rather than partway through seeding.
            _roleManager = roleManager ?? throw new ArgumentNullException(nameof(roleManager));
            _userManager = userManager ?? throw new ArgumentNullException(nameof(userManager));
            _identityConfig = identityConfig ?? throw new ArgumentNullException(nameof(identityConfig));
        }

        public async Task SeedAsync(CancellationToken cancellationToken)
        {
            await SeedRoles();
            await SeedUsers();
        }

        private async Task SeedRoles()
        {
            await SeedRole(RoleConstants.SysAdmin);
            await SeedRole(RoleConstants.CompanyAdmin);
            await SeedRole(RoleConstants.Editor);
            await SeedRole(RoleConstants.Teacher);
        }

        private async Task SeedRole(string roleName)
        {
            // The role is created only when its name is missing, which keeps repeated runs from
            // adding duplicate roles.
            var roleExists = await _roleManager.RoleExistsAsync(roleName);
            if (!roleExists)
            {
                await _roleManager.CreateAsync(new IdentityRole { Name = roleName });
            }
        }

        private async Task SeedUsers()
        {
            // Each account is paired with its own configured password and role: the first gets the
            // sysadmin role, the second the company-admin role.
            await SeedUser(DefaultUserConstants.SysAdmin, _identityConfig.SysAdminPassword, RoleConstants.SysAdmin);
            await SeedUser(DefaultUserConstants.Admin, _identityConfig.DefaultAdminPassword, RoleConstants.CompanyAdmin);
        }

        private async Task SeedUser(DefaultUser defaultUser, string pwd, string roleName)
        {
            // Lookup by email; an existing account is left as it is, including its role and
            // password, even if the configured password has changed.
            var user = await _userManager.FindByEmailAsync(defaultUser.Email);
            if (user == null)
            {
                // Id and names come from the fixed defaults, and CompanyId points at the default
                // company that CompanyEntityConfiguration seeds, so the account belongs to that
                // company.
                user = new TestMakerUserEntity
                {
                    Id = defaultUser.Id,
                    UserName = defaultUser.UserName,
                    Email = defaultUser.Email,
                    FirstName = defaultUser.FirstName,
                    LastName = defaultUser.LastName,
                    RegistrationDate = DateTime.UtcNow,
                    Status = UserStatus.Active,
                    LastStatusChangeDate = DateTime.UtcNow,
                    SetPasswordDate = DateTime.UtcNow,
                    CompanyId = DefaultCompanyConstants.Id
                };

                // The password must meet the configured rules; if it does not, CreateAsync returns
                // a failed result, no user is created and seeding stops with Identity's errors. Only
                // an account created here gets its role, so a later run changes nothing.
                var result = await _userManager.CreateAsync(user, pwd);
                if (!result.Succeeded)
                {
                    throw new InvalidOperationException($"Seeding {defaultUser.Email} failed: "
                        + string.Join(" ", result.Errors.Select(w => w.Description)));
                }

                await _userManager.AddToRoleAsync(user, roleName);
            }
        }
    }
}
