/*
 * Registers the identity layer for a DbContext chosen by the caller: the config instance,
 * FluentValidation for this assembly, ASP.NET Core Identity with roles, a custom claims principal
 * factory and EF stores, a fallback authorization policy, Identity and cookie options, and the
 * seeder. AddIdentityLayer calls the private ConfigureIdentity, which holds the option values.
 */
using System;
using System.Reflection;
using FluentValidation;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.EntityFrameworkCore;
using Microsoft.AspNetCore.Authorization;
using TestMaker.Identity.Config;
using TestMaker.Identity.Seeding;
using TestMaker.Identity.Persistence.Entities;
using TestMaker.Framework;
using Microsoft.AspNetCore.Authentication.Cookies;

namespace TestMaker.Identity
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddIdentityLayer<TContext>(this IServiceCollection services, IdentityConfig config)
            where TContext : DbContext
        {
            // The same config object is returned for every resolution, which is how IdentitySeeder
            // receives the passwords.
            services.AddSingleton(_ => config);
            
            var assemblies = new[] { Assembly.GetExecutingAssembly() };
            services.AddFluentValidation(assemblies);

            services.AddDefaultIdentity<TestMakerUserEntity>(options => options.SignIn.RequireConfirmedAccount = false)
                    .AddRoles<IdentityRole>()
                    .AddClaimsPrincipalFactory<TestMakerUserClaimsPrincipalFactory>()
                    .AddEntityFrameworkStores<TContext>();

            // Endpoints without any authorization attribute still require a signed-in user, which
            // is why anonymous actions carry AllowAnonymous.
            services.AddAuthorization(options =>
            {
                options.FallbackPolicy = new AuthorizationPolicyBuilder()
                    .RequireAuthenticatedUser()
                    .Build();
            });

            services.ConfigureIdentity();

            services.AddScoped<IIdentitySeeder, IdentitySeeder>();

            return services;
        }

        private static void ConfigureIdentity(this IServiceCollection services)
        {
            services.Configure<IdentityOptions>(options =>
            {
                // Default Password settings.
                options.Password.RequireDigit = true;
                options.Password.RequireLowercase = true;
                options.Password.RequireNonAlphanumeric = true;
                options.Password.RequireUppercase = true;
                // With these rules "Passw0rd!" passes, while "password" fails for lacking a digit,
                // an uppercase letter and a non-alphanumeric character.
                options.Password.RequiredLength = 8;
                options.Password.RequiredUniqueChars = 1;

                // Default Lockout settings.
                options.Lockout.DefaultLockoutTimeSpan = TimeSpan.FromMinutes(5);
                // Five failed sign-ins lock an account for five minutes, and new accounts are
                // included.
                options.Lockout.MaxFailedAccessAttempts = 5;
                options.Lockout.AllowedForNewUsers = true;

                // Default User settings.
                options.User.AllowedUserNameCharacters =
                "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789-._@+";
                // Unique emails let lookups by email, as in the seeder, find at most one user.
                options.User.RequireUniqueEmail = true;

                options.SignIn.RequireConfirmedEmail = false;
            });

            services.ConfigureApplicationCookie(options =>
            {
                options.Cookie.HttpOnly = true;
                // The Identity cookie expires after five idle minutes; sliding expiration renews
                // it on requests made after more than half that time has passed.
                options.ExpireTimeSpan = TimeSpan.FromMinutes(5);

                options.LoginPath = "/Identity/Account/Login";
                options.AccessDeniedPath = "/Identity/Account/AccessDenied";
                options.SlidingExpiration = true;
            });
        }
    }
}
