/*
 * Exercises the account endpoints end to end over HTTPS against the shared running service: the
 * root info, login with its cookies, refresh token rotation, and logout. Tests pass a
 * CookieContainer so they can read or alter the cookies the server sets between requests.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Xunit;
using static TestMaker.Identity.Tests.ServiceFixture;

namespace TestMaker.Identity.Tests
{
    /// <summary>
    /// Shares one ServiceFixture, and so one server and database, with the other classes in this
    /// collection; xUnit runs them one at a time.
    /// </summary>
    [Collection(ServiceCollection.Name)]
    public class AccountTests
    {
        private readonly ServiceFixture _fixture;

        public AccountTests(ServiceFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public async Task Home_AnswersNameAndVersion()
        {
            var body = await Body(await _fixture.CreateClient().GetAsync("/"));

            Assert.False(string.IsNullOrEmpty(body.GetProperty("applicationName").GetString()));
            Assert.False(string.IsNullOrEmpty(body.GetProperty("version").GetString()));
        }

        [Fact]
        public async Task Login_SetsTokenCookiesAndKeepsTokensOutOfTheBody()
        {
            var cookies = new CookieContainer();
            var client = _fixture.CreateClient(cookies);

            var body = await Body(await _fixture.Login(client, AdminEmail, _fixture.IdentityConfig.DefaultAdminPassword));

            Assert.True(body.GetProperty("succeeded").GetBoolean());
            var data = body.GetProperty("data");
            Assert.Equal(AdminEmail, data.GetProperty("user").GetProperty("email").GetString());
            Assert.Equal(JsonValueKind.String, data.GetProperty("tokenExpires").ValueKind);
            Assert.Equal(JsonValueKind.String, data.GetProperty("refreshTokenExpires").ValueKind);
            // The access and refresh tokens travel only in cookies; the body carries just their
            // expiry times.
            Assert.False(data.TryGetProperty("token", out _));
            Assert.False(data.TryGetProperty("refreshToken", out _));
            // Besides the three token cookies, Identity's own sign-in cookie must be set.
            var names = cookies.GetAllCookies().Select(w => w.Name).ToList();
            Assert.Contains("TokenHeaderPayload", names);
            Assert.Contains("TokenSignature", names);
            Assert.Contains("RefreshToken", names);
            Assert.Contains(".AspNetCore.Identity.Application", names);
        }

        [Fact]
        public async Task Login_RefusesWrongAndEmptyPassword()
        {
            var client = _fixture.CreateClient();

            // A wrong password still gets a parsed body, with succeeded false and a fixed message,
            // not an error status.
            var wrong = await Body(await _fixture.Login(client, AdminEmail, "Wrong#2026"));
            Assert.False(wrong.GetProperty("succeeded").GetBoolean());
            Assert.Equal("Login failed", wrong.GetProperty("message").GetString());

            // An empty password is stopped earlier, with status 400.
            var empty = await _fixture.Login(client, AdminEmail, "");
            Assert.Equal(HttpStatusCode.BadRequest, empty.StatusCode);
        }

        [Fact]
        public async Task Refresh_IssuesNewTokensOnceForEachRefreshToken()
        {
            var cookies = new CookieContainer();
            var client = await _fixture.LoginAsAdmin(cookies);
            // Read before refreshing, so the spent token can be sent again later.
            var firstRefreshToken = cookies.GetAllCookies()["RefreshToken"].Value;

            var first = await client.PostAsync("api/v1/accounts/refresh-token", null);
            Assert.True((await Body(first)).GetProperty("succeeded").GetBoolean());
            var secondRefreshToken = cookies.GetAllCookies()["RefreshToken"].Value;
            // Each refresh replaces the refresh token cookie.
            Assert.NotEqual(firstRefreshToken, secondRefreshToken);

            // Adding a cookie with the same name overwrites the one in the container, so this
            // request carries the spent token, which must be refused with 401.
            cookies.Add(client.BaseAddress, new Cookie("RefreshToken", firstRefreshToken));
            var replay = await client.PostAsync("api/v1/accounts/refresh-token", null);
            Assert.Equal(HttpStatusCode.Unauthorized, replay.StatusCode);

            // The latest token is put back explicitly, whatever the failed replay did to the
            // cookie, and it must still work.
            cookies.Add(client.BaseAddress, new Cookie("RefreshToken", secondRefreshToken));
            var second = await client.PostAsync("api/v1/accounts/refresh-token", null);
            Assert.True((await Body(second)).GetProperty("succeeded").GetBoolean());
        }

        [Fact]
        public async Task Refresh_WithoutTokenSignatureIsUnauthorized()
        {
            var cookies = new CookieContainer();
            var client = await _fixture.LoginAsAdmin(cookies);
            // Expiring it makes the container stop sending it, so the refresh request lacks the
            // signature cookie.
            cookies.GetAllCookies()["TokenSignature"].Expired = true;

            var response = await client.PostAsync("api/v1/accounts/refresh-token", null);

            Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
        }

        [Fact]
        public async Task Logout_DeletesCookiesAndEndsTheSession()
        {
            var cookies = new CookieContainer();
            var client = await _fixture.LoginAsAdmin(cookies);
            // A copy made before logout keeps the old cookies for replay.
            var copy = new CookieContainer();
            copy.Add(cookies.GetAllCookies());

            var body = await Body(await client.PostAsync("api/v1/accounts/logout", null));

            Assert.True(body.GetProperty("succeeded").GetBoolean());
            // Logout must delete every cookie from the client's container.
            Assert.Empty(cookies.GetAllCookies());
            // The old refresh token must no longer work after logout.
            var refreshWithCopy = await _fixture.CreateClient(copy).PostAsync("api/v1/accounts/refresh-token", null);
            Assert.Equal(HttpStatusCode.Unauthorized, refreshWithCopy.StatusCode);
            // With no cookies left, a signed-in endpoint answers 401.
            var after = await client.PutAsJsonAsync("api/v1/profiles", new { firstName = "A", lastName = "B" });
            Assert.Equal(HttpStatusCode.Unauthorized, after.StatusCode);
        }
    }
}
