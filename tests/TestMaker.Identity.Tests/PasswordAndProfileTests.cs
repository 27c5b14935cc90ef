/*
 * Exercises the password and profile endpoints end to end: setting a first password with the
 * registration token, changing a password, renaming a user and changing the mail address. Each
 * test uses its own e-mail, since all tests share one database that is only emptied when the
 * fixture starts.
 */
using System.Net;
using System.Net.Http.Json;
using Xunit;
using static TestMaker.Identity.Tests.ServiceFixture;

namespace TestMaker.Identity.Tests
{
    /// <summary>
    /// Joins the shared collection, so this class uses the same running service as the account
    /// tests.
    /// </summary>
    [Collection(ServiceCollection.Name)]
    public class PasswordAndProfileTests
    {
        private readonly ServiceFixture _fixture;

        public PasswordAndProfileTests(ServiceFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// Has the admin register and activate a user, then signs that user in on a fresh client,
        /// whose cookies make later calls as that user.
        /// </summary>
        private async Task<HttpClient> LoginAsNewUser(string email)
        {
            await CreateActiveUser(await _fixture.LoginAsAdmin(), email);
            var client = _fixture.CreateClient();
            Assert.True((await Body(await _fixture.Login(client, email, UserPassword))).GetProperty("succeeded").GetBoolean());

            return client;
        }

        [Fact]
        public async Task ResetPassword_SetsTheFirstPasswordWithTheRegistrationToken()
        {
            const string email = "first.password@sample-school.example";
            var admin = await _fixture.LoginAsAdmin();
            // The registration response carries the reset token used to set the first password.
            var token = (await Body(await Register(admin, email))).GetProperty("passwordResetToken").GetString();
            var client = _fixture.CreateClient();

            // A wrong token fails with a body listing errors.
            var wrongToken = await Body(await ResetPassword(client, email, UserPassword, "wrong"));
            Assert.False(wrongToken.GetProperty("succeeded").GetBoolean());
            Assert.Equal("Reset password failed", wrongToken.GetProperty("message").GetString());
            Assert.NotEmpty(wrongToken.GetProperty("errors").EnumerateArray());

            // The route names one address and the body another; the mismatch is refused with 400
            // and leaves the token usable.
            var otherEmail = await client.PutAsJsonAsync("api/v1/password/reset-pwd/" + Base64Url("someone@sample-school.example"),
                new { email, password = UserPassword, token = Base64Url(token) });
            Assert.Equal(HttpStatusCode.BadRequest, otherEmail.StatusCode);
            Assert.Equal("Wrong email", (await Body(otherEmail)).GetProperty("message").GetString());

            // An unknown address is answered as succeeded, the same as a real reset.
            var nobody = await Body(await ResetPassword(client, "nobody@sample-school.example", UserPassword, token));
            Assert.True(nobody.GetProperty("succeeded").GetBoolean());

            // After the failed attempts the right token still works, and the new password signs
            // in.
            Assert.True((await Body(await ResetPassword(client, email, UserPassword, token))).GetProperty("succeeded").GetBoolean());
            Assert.True((await Body(await _fixture.Login(client, email, UserPassword))).GetProperty("succeeded").GetBoolean());
        }

        [Fact]
        public async Task ChangePassword_ReplacesTheOldPassword()
        {
            const string email = "change.password@sample-school.example";
            var client = await LoginAsNewUser(email);

            // A wrong old password fails with a message, while reusing the old password as the new
            // one is refused with 400.
            var wrongOld = await Body(await client.PutAsJsonAsync("api/v1/password/change-pwd", new { oldPassword = "Wrong#2026", newPassword = "Changed#2026" }));
            Assert.Equal("Old password was wrong", wrongOld.GetProperty("message").GetString());
            var same = await client.PutAsJsonAsync("api/v1/password/change-pwd", new { oldPassword = UserPassword, newPassword = UserPassword });
            Assert.Equal(HttpStatusCode.BadRequest, same.StatusCode);

            var changed = await Body(await client.PutAsJsonAsync("api/v1/password/change-pwd", new { oldPassword = UserPassword, newPassword = "Changed#2026" }));

            Assert.True(changed.GetProperty("succeeded").GetBoolean());
            // Fresh clients prove the old password no longer signs in and the new one does.
            Assert.False((await Body(await _fixture.Login(_fixture.CreateClient(), email, UserPassword))).GetProperty("succeeded").GetBoolean());
            Assert.True((await Body(await _fixture.Login(_fixture.CreateClient(), email, "Changed#2026"))).GetProperty("succeeded").GetBoolean());
        }

        [Fact]
        public async Task UpdateProfile_RenamesTheSignedInUser()
        {
            var client = await LoginAsNewUser("rename@sample-school.example");

            var body = await Body(await client.PutAsJsonAsync("api/v1/profiles", new { firstName = "Renamed", lastName = "Person" }));

            Assert.True(body.GetProperty("succeeded").GetBoolean());
            Assert.Equal("Renamed", body.GetProperty("data").GetProperty("firstName").GetString());
            // The admin lists with a take large enough to hold every user of the shared database
            // in one page; Single also checks the address appears exactly once.
            var users = await Body(await (await _fixture.LoginAsAdmin()).GetAsync("api/v1/users?skip=0&take=1000"));
            var listed = users.GetProperty("data").EnumerateArray().Single(w => w.GetProperty("email").GetString() == "rename@sample-school.example");
            Assert.Equal("Renamed", listed.GetProperty("firstName").GetString());
            Assert.Equal("Person", listed.GetProperty("lastName").GetString());
            // An empty first name is refused with 400.
            var empty = await client.PutAsJsonAsync("api/v1/profiles", new { firstName = "", lastName = "Person" });
            Assert.Equal(HttpStatusCode.BadRequest, empty.StatusCode);
        }

        [Fact]
        public async Task ChangeEmail_LetsTheUserSignInWithTheNewAddress()
        {
            var client = await LoginAsNewUser("old.mail@sample-school.example");

            // An address held by another user fails with succeeded false, and a malformed one with
            // 400.
            var taken = await Body(await client.PutAsJsonAsync("api/v1/profiles/change-email", new { newMail = AdminEmail }));
            Assert.False(taken.GetProperty("succeeded").GetBoolean());
            var noAddress = await client.PutAsJsonAsync("api/v1/profiles/change-email", new { newMail = "no-address" });
            Assert.Equal(HttpStatusCode.BadRequest, noAddress.StatusCode);

            var body = await Body(await client.PutAsJsonAsync("api/v1/profiles/change-email", new { newMail = "new.mail@sample-school.example" }));

            Assert.True(body.GetProperty("succeeded").GetBoolean());
            // The response holds no verification token, and the new address signs in at once.
            Assert.False(body.TryGetProperty("emailVerificationToken", out _));
            Assert.True((await Body(await _fixture.Login(_fixture.CreateClient(), "new.mail@sample-school.example", UserPassword))).GetProperty("succeeded").GetBoolean());
        }
    }
}
