/*
 * Exercises the identity service's user-management HTTP endpoints end to end through a shared
 * ServiceFixture. Each test signs in as an admin, calls the api/v1/users routes with that client,
 * and reads the JSON envelope (succeeded, message, data, errors, count, token) through the Body
 * helper. Some tests also open a DI scope on the fixture's services to read or seed
 * TestMakerIdentityDbContext directly, so the checks cover both responses and stored rows. Each
 * test uses its own email addresses and checks ordering or containment rather than exact totals.
 * The last test builds a separate host against a freshly deleted database to check that startup
 * fails.
 */
using System.Net;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using TestMaker.Identity.Contexts;
using TestMaker.Identity.Persistence.Entities;
using Xunit;
using static TestMaker.Identity.Tests.ServiceFixture;

namespace TestMaker.Identity.Tests
{
    /// <summary>
    /// The Collection attribute places the class in the named collection, so xUnit injects the
    /// single ServiceFixture instance and does not run these tests in parallel with other classes
    /// in the same collection.
    /// </summary>
    [Collection(ServiceCollection.Name)]
    public class UserTests
    {
        /// <summary>
        /// Holds the fixture injected by xUnit; all HTTP clients, logins and service scopes in
        /// these tests come from it.
        /// </summary>
        private readonly ServiceFixture _fixture;

        public UserTests(ServiceFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public async Task Register_CreatesAUserWaitingForItsPassword()
        {
            var admin = await _fixture.LoginAsAdmin();

            // Registers the user with only an email, and Body parses the response so its top-level
            // properties can be read below.
            var body = await Body(await Register(admin, "new.user@sample-school.example"));

            Assert.True(body.GetProperty("succeeded").GetBoolean());
            Assert.Equal("new.user@sample-school.example", body.GetProperty("data").GetProperty("email").GetString());
            // Besides the user data, the registration response carries a non-empty
            // passwordResetToken.
            Assert.False(string.IsNullOrEmpty(body.GetProperty("passwordResetToken").GetString()));
            // Reads the stored row through a new scope so the check covers what the service saved,
            // not only what it returned; the user must be waiting for its password and belong to
            // the default company.
            using var scope = _fixture.Services.CreateScope();
            var user = scope.ServiceProvider.GetRequiredService<TestMakerIdentityDbContext>().Users
                .Single(w => w.Email == "new.user@sample-school.example");
            Assert.Equal(UserStatus.WaitingForSetPassword, user.Status);
            Assert.Equal(Constants.DefaultCompanyConstants.Id, user.CompanyId);

            // Registering the same email a second time still returns a body, with succeeded false,
            // the fixed failure message and a non-empty errors array.
            var again = await Body(await Register(admin, "new.user@sample-school.example"));
            Assert.False(again.GetProperty("succeeded").GetBoolean());
            Assert.Equal("Registration failed", again.GetProperty("message").GetString());
            Assert.NotEmpty(again.GetProperty("errors").EnumerateArray());

            // An email with no at-sign is answered with 400 instead of an envelope.
            Assert.Equal(HttpStatusCode.BadRequest, (await Register(admin, "no-address")).StatusCode);
        }

        [Fact]
        public async Task List_OrdersByFirstThenLastNameAndPages()
        {
            var admin = await _fixture.LoginAsAdmin();
            // The names are chosen so that sorting by first name and then last name gives Lea
            // Gamma, Mia Alpha, Mia Beta, which differs from the insertion order.
            await Register(admin, "mia.beta@sample-school.example", "Mia", "Beta");
            await Register(admin, "mia.alpha@sample-school.example", "Mia", "Alpha");
            await Register(admin, "lea.gamma@sample-school.example", "Lea", "Gamma");

            // take=1000 is meant to fetch every user in one page, so count must equal the number
            // of returned items; users from other tests may be mixed in, so only relative
            // positions are checked.
            var all = await Body(await admin.GetAsync("api/v1/users?skip=0&take=1000"));
            var emails = all.GetProperty("data").EnumerateArray().Select(w => w.GetProperty("email").GetString()).ToList();
            Assert.Equal(emails.Count, all.GetProperty("count").GetInt32());
            Assert.True(emails.IndexOf("lea.gamma@sample-school.example") < emails.IndexOf("mia.alpha@sample-school.example"));
            Assert.True(emails.IndexOf("mia.alpha@sample-school.example") < emails.IndexOf("mia.beta@sample-school.example"));

            // skip=1 with take=1 must return exactly the second item of the full list, while count
            // still reports the total and not the page size.
            var page = await Body(await admin.GetAsync("api/v1/users?skip=1&take=1"));
            Assert.Equal(emails[1], page.GetProperty("data").EnumerateArray().Single().GetProperty("email").GetString());
            Assert.Equal(emails.Count, page.GetProperty("count").GetInt32());

            // take=0 is rejected with 400.
            Assert.Equal(HttpStatusCode.BadRequest, (await admin.GetAsync("api/v1/users?skip=0&take=0")).StatusCode);
        }

        [Fact]
        public async Task UsersOfAnotherCompany_AreNeitherListedNorFound()
        {
            var admin = await _fixture.LoginAsAdmin();
            // Seeds a second company and an active user in it directly in the database, bypassing
            // the API.
            var otherCompanyId = Guid.NewGuid();
            var id = Guid.NewGuid().ToString();
            using (var scope = _fixture.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<TestMakerIdentityDbContext>();
                context.Companies.Add(new CompanyEntity { Id = otherCompanyId, Name = "Other", CreatedAt = DateTime.UtcNow, Status = CompanyStatus.Active });
                context.Users.Add(new TestMakerUserEntity { Id = id, UserName = "other.company@sample-school.example", Email = "other.company@sample-school.example",
                    FirstName = "Other", LastName = "Company", Status = UserStatus.Active, CompanyId = otherCompanyId });
                context.SaveChanges();
            }
            // The admin asks for the new user to go into the other company, yet that user appears
            // in the admin's own list below, so the supplied companyId does not place the user
            // outside the admin's company.
            var registered = await Body(await admin.PostAsJsonAsync("api/v1/users/new",
                new { email = "into.other.company@sample-school.example", firstName = "Into", lastName = "Other", companyId = otherCompanyId }));
            var registeredId = registered.GetProperty("data").GetProperty("id").GetString();

            var all = await Body(await admin.GetAsync("api/v1/users?skip=0&take=1000"));
            Assert.Contains(all.GetProperty("data").EnumerateArray(), w => w.GetProperty("id").GetString() == registeredId);
            // The seeded user is hidden from the list, and reset-pwd-token and delete both answer
            // 404 for it, as for an unknown id.
            Assert.DoesNotContain(all.GetProperty("data").EnumerateArray(), w => w.GetProperty("id").GetString() == id);
            Assert.Equal(HttpStatusCode.NotFound, (await admin.PutAsync("api/v1/users/reset-pwd-token/" + id, null)).StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, (await admin.DeleteAsync("api/v1/users/" + id)).StatusCode);
        }

        [Fact]
        public async Task ResetPwdToken_IsGivenForAUserOfTheCompanyOnly()
        {
            var admin = await _fixture.LoginAsAdmin();
            var registered = await Body(await Register(admin, "token.user@sample-school.example"));
            var id = registered.GetProperty("data").GetProperty("id").GetString();

            // A PUT with no body issues a new reset token for the registered user.
            var body = await Body(await admin.PutAsync("api/v1/users/reset-pwd-token/" + id, null));

            Assert.True(body.GetProperty("succeeded").GetBoolean());
            Assert.False(string.IsNullOrEmpty(body.GetProperty("token").GetString()));
            // An id that matches no user gets 404.
            Assert.Equal(HttpStatusCode.NotFound, (await admin.PutAsync("api/v1/users/reset-pwd-token/no-such-id", null)).StatusCode);
        }

        [Fact]
        public async Task PassiveAndActivate_ChangeWhetherAUserCanSignIn()
        {
            var admin = await _fixture.LoginAsAdmin();
            // The user is expected to sign in with UserPassword, as the logins below use it.
            var id = await CreateActiveUser(admin, "passive.user@sample-school.example");
            // A separate client handles the user's own logins, so the admin client is left as it
            // is.
            var client = _fixture.CreateClient();

            // The first DELETE makes the user passive, and a second DELETE answers with the
            // "already passive" message.
            Assert.True((await Body(await admin.DeleteAsync("api/v1/users/" + id))).GetProperty("succeeded").GetBoolean());
            Assert.Equal("User already passive", (await Body(await admin.DeleteAsync("api/v1/users/" + id))).GetProperty("message").GetString());
            // A passive user is refused sign-in with this message.
            var refused = await Body(await _fixture.Login(client, "passive.user@sample-school.example", UserPassword));
            Assert.Equal("User is not active", refused.GetProperty("message").GetString());
            // Resetting the password with a fresh token succeeds but does not reactivate the user,
            // and the next login is still refused.
            var token = (await Body(await admin.PutAsync("api/v1/users/reset-pwd-token/" + id, null))).GetProperty("token").GetString();
            Assert.True((await Body(await ResetPassword(client, "passive.user@sample-school.example", UserPassword, token))).GetProperty("succeeded").GetBoolean());
            var stillRefused = await Body(await _fixture.Login(client, "passive.user@sample-school.example", UserPassword));
            Assert.Equal("User is not active", stillRefused.GetProperty("message").GetString());

            // Activation restores sign-in, and repeating it answers "User already active"; after
            // that the same password works.
            Assert.True((await Body(await admin.PutAsync("api/v1/users/activate/" + id, null))).GetProperty("succeeded").GetBoolean());
            Assert.Equal("User already active", (await Body(await admin.PutAsync("api/v1/users/activate/" + id, null))).GetProperty("message").GetString());
            var signedIn = await Body(await _fixture.Login(client, "passive.user@sample-school.example", UserPassword));
            Assert.True(signedIn.GetProperty("succeeded").GetBoolean());
        }

        [Fact]
        public async Task Activate_RefusesAUserWaitingForItsPassword()
        {
            var admin = await _fixture.LoginAsAdmin();
            var registered = await Body(await Register(admin, "waiting.user@sample-school.example"));
            var id = registered.GetProperty("data").GetProperty("id").GetString();

            // The refusal comes back in the body with succeeded false and a message, because the
            // user is still waiting for its first password.
            var body = await Body(await admin.PutAsync("api/v1/users/activate/" + id, null));

            Assert.False(body.GetProperty("succeeded").GetBoolean());
            Assert.Equal("User hasn't defined a password yet.", body.GetProperty("message").GetString());
        }

        [Fact]
        public async Task SysAdmin_SignsInButIsRefusedUserEndpoints()
        {
            var client = _fixture.CreateClient();

            // The sys-admin signs in with the configured password, yet the same client gets 403 on
            // the user list, so a successful sign-in alone does not open the user endpoints.
            var body = await Body(await _fixture.Login(client, "sys-admin@sample-school.example", _fixture.IdentityConfig.SysAdminPassword));

            Assert.True(body.GetProperty("succeeded").GetBoolean());
            Assert.Equal(HttpStatusCode.Forbidden, (await client.GetAsync("api/v1/users?skip=0&take=10")).StatusCode);
        }

        [Fact]
        public void Start_FailsWhenASeededPasswordBreaksTheRules()
        {
            // Uses a database of its own, and EnsureDeleted drops it so that startup has to create
            // and seed it from scratch.
            const string connectionString = "Host=127.0.0.1;Port=5432;Database=testmaker_identity_seed_tests;Username=postgres;Password=postgres";
            using (var context = new TestMakerIdentityDbContext(new DbContextOptionsBuilder().UseNpgsql(connectionString).Options))
            {
                context.Database.EnsureDeleted();
            }
            // Overrides the connection string and sets the sys-admin password to "short", which
            // the seeding step must reject.
            using var factory = new WebApplicationFactory<Program>().WithWebHostBuilder(builder => builder
                .UseSetting("ConnectionStrings:Identity", connectionString)
                .UseSetting("Identity:SysAdminPassword", "short"));

            // Resolving factory.Services starts the host, so seeding with the rejected password
            // makes startup throw; the message must name the sys-admin email so the failing
            // account can be identified.
            var error = Assert.ThrowsAny<Exception>(() => factory.Services);

            Assert.Contains("sys-admin@sample-school.example", error.Message);
        }
    }
}
