/*
 * Starts one instance of the service for all integration tests and gives them helpers. It deletes
 * the test database, then runs Program through WebApplicationFactory on Kestrel with a fresh
 * self-signed certificate, and builds HttpClients aimed at the address Kestrel picked. Static
 * helpers wrap login, registration and password reset calls and parse bodies as JSON.
 */
using System.Net;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using TestMaker.Identity.Config;
using TestMaker.Identity.Contexts;
using Xunit;

namespace TestMaker.Identity.Tests
{
    /// <summary>
    /// Runs the real Program on Kestrel over HTTPS, so that the Secure cookies travel, against a
    /// PostgreSQL database of its own that every run starts empty.
    /// </summary>
    public class ServiceFixture : IDisposable
    {
        private const string ConnectionString = "Host=127.0.0.1;Port=5432;Database=testmaker_identity_tests;Username=postgres;Password=postgres";

        private readonly WebApplicationFactory<Program> _factory;
        private readonly Uri _baseAddress;

        public const string AdminEmail = "admin@sample-school.example";

        public const string UserPassword = "User#2026";

        public IdentityConfig IdentityConfig { get; }

        public IServiceProvider Services => _factory.Services;

        public ServiceFixture()
        {
            // Deleting before the server starts lets Program's EnsureCreated build the schema
            // afresh and the seeder run against empty tables.
            using (var context = new TestMakerIdentityDbContext(new DbContextOptionsBuilder().UseNpgsql(ConnectionString).Options))
            {
                context.Database.EnsureDeleted();
            }

            using var key = RSA.Create(2048);
            var certificate = new CertificateRequest("CN=127.0.0.1", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
                .CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));

            // Overrides the connection string Program reads, so the app uses the database just
            // deleted.
            _factory = new WebApplicationFactory<Program>()
                .WithWebHostBuilder(builder => builder.UseSetting("ConnectionStrings:Identity", ConnectionString));
            // Port 0 lets the system choose a free port; StartServer must run before the address
            // is read.
            _factory.UseKestrel(options => options.Listen(IPAddress.Loopback, 0, listen => listen.UseHttps(certificate)));
            _factory.StartServer();

            // One listener means one address, an https loopback URL with the chosen port.
            _baseAddress = new Uri(_factory.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First());
            // Taken from the app's container, so tests know the configured default admin password.
            IdentityConfig = _factory.Services.GetRequiredService<IdentityConfig>();
        }

        public HttpClient CreateClient(CookieContainer cookies = null)
        {
            // Any server certificate is accepted because the service's is self-signed; a container
            // passed in by the caller lets tests read and change the cookies.
            return new HttpClient(new HttpClientHandler
            {
                CookieContainer = cookies ?? new CookieContainer(),
                ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator
            })
            {
                BaseAddress = _baseAddress
            };
        }

        public Task<HttpResponseMessage> Login(HttpClient client, string email, string password)
        {
            return client.PostAsJsonAsync("api/v1/accounts/login", new { email, password });
        }

        public async Task<HttpClient> LoginAsAdmin(CookieContainer cookies = null)
        {
            var client = CreateClient(cookies);
            Assert.True((await Body(await Login(client, AdminEmail, IdentityConfig.DefaultAdminPassword))).GetProperty("succeeded").GetBoolean());

            return client;
        }

        /// <summary>
        /// Without names, the e-mail is the first name, so that no two users tie in the list's order.
        /// </summary>
        public static Task<HttpResponseMessage> Register(HttpClient admin, string email, string firstName = null, string lastName = "Last")
        {
            return admin.PostAsJsonAsync("api/v1/users/new", new { email, firstName = firstName ?? email, lastName });
        }

        public static Task<HttpResponseMessage> ResetPassword(HttpClient client, string email, string password, string token)
        {
            // The e-mail goes Base64Url-encoded in the path and plain in the body; the token is
            // Base64Url-encoded as well.
            return client.PutAsJsonAsync("api/v1/password/reset-pwd/" + Base64Url(email), new { email, password, token = Base64Url(token) });
        }

        /// <summary>
        /// Registers a user and sets its first password with the registration's reset token; gives
        /// back the user's id.
        /// </summary>
        public static async Task<string> CreateActiveUser(HttpClient admin, string email)
        {
            // Reads passwordResetToken from the registration body and the new id from its data.
            var registered = await Body(await Register(admin, email));
            var reset = await Body(await ResetPassword(admin, email, UserPassword, registered.GetProperty("passwordResetToken").GetString()));
            Assert.True(reset.GetProperty("succeeded").GetBoolean());

            return registered.GetProperty("data").GetProperty("id").GetString();
        }

        public static string Base64Url(string text)
        {
            // Base64Url uses - and _ and drops padding: "a" is the byte 0x61, Base64 "YQ==", sent
            // as "YQ".
            return WebEncoders.Base64UrlEncode(Encoding.UTF8.GetBytes(text));
        }

        public static Task<JsonElement> Body(HttpResponseMessage response)
        {
            // Reads any JSON body as a JsonElement for property lookups.
            return response.Content.ReadFromJsonAsync<JsonElement>();
        }

        public void Dispose()
        {
            // Disposing the factory stops the server.
            _factory.Dispose();
        }
    }

    /// <summary>
    /// xUnit creates one ServiceFixture for every class marked with this collection's name and
    /// disposes it after the last one.
    /// </summary>
    [CollectionDefinition(Name)]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
        public const string Name = "service";
    }
}
