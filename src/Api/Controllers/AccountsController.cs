/*
 * Handles login, logout and token refresh by sending each request through MediatR and keeping the
 * returned tokens in cookies. After a successful login or refresh, the access token is split into
 * two cookies: a header.payload cookie that script can read and an HttpOnly signature cookie. The
 * refresh token goes in its own HttpOnly cookie. Refresh rebuilds the access token from the two
 * token cookies, so the cookie names written here and read there must stay in step. Logout deletes
 * all three cookies.
 */
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.IdentityModel.Tokens;
using System;
using System.Threading.Tasks;
using TestMaker.Identity.Contracts.Models.Account;
using TestMaker.Identity.Contracts.Requests.Account;
using TestMaker.Identity.Contracts.Responses.Account;

namespace TestMaker.Identity.Api.Controllers
{
    [Route("api/v1/[controller]")]
    [ApiController]
    public class AccountsController : Controller
    {
        private readonly IMediator _mediator;

        public AccountsController(IMediator mediator)
        {
            _mediator = mediator;
        }

        // POST api/v1/accounts/login
        [AllowAnonymous]
        [HttpPost("login")]
        public async Task<LoginResponse> Login([FromBody] LoginRequest request)
        {
            var response = await _mediator.Send(request);

            if(response.Succeeded)
            {
                // The access-token cookies take the refresh token's expiry, so they are still
                // present when the client later calls refresh-token.
                SetTokenCookie(response.Data.Token, response.Data.RefreshTokenExpires);
                SetRefreshTokenCookie(response.Data.RefreshToken, response.Data.RefreshTokenExpires);
            }

            return response;
        }

        // POST api/v1/accounts/logout
        [HttpPost("logout")]
        public async Task<LogoutResponse> Logout()
        {
            var response = await _mediator.Send(new LogoutRequest());

            if(response.Succeeded)
            {
                DeleteTokenCookies();
            }

            return response;
        }

        // POST api/v1/accounts/refresh-token
        [HttpPost("refresh-token")]
        public async Task<RefreshTokenResponse> Refresh()
        {
            // A missing cookie reads as null and joins as an empty string, so with no cookies the
            // token sent to the handler is just ".".
            var refreshTokenRequest = new RefreshTokenRequest
            {
                Token = this.Request.Cookies["TokenHeaderPayload"] + '.' + this.Request.Cookies["TokenSignature"],
                RefreshToken = this.Request.Cookies["RefreshToken"],
            };

            var response = await _mediator.Send(refreshTokenRequest);

            if(response.Succeeded)
            {
                SetTokenCookie(response.Token, response.RefreshTokenExpires);
                SetRefreshTokenCookie(response.RefreshToken, response.RefreshTokenExpires);
            }

            return response;
        }
        
        //helper methods
        private void SetTokenCookie(string token, DateTime? tokenExpires)
        {
            // A JWT has three dot-separated parts, so "aaa.bbb.ccc" gives aaa, bbb and ccc; any
            // other shape throws before either cookie is written.
            var parts = token.Split('.');

            if(parts.Length != 3)
            {
                throw new SecurityTokenException("Token has not header, payload or signature.");
            }

            // This cookie is not HttpOnly, which lets client script read the claims in the
            // payload, while the signature cookie below stays HttpOnly; both are Secure and
            // SameSite Strict.
            this.Response.Cookies.Append(
                "TokenHeaderPayload",
                parts[0] + '.' + parts[1],
                new CookieOptions
                {
                    HttpOnly = false,
                    Expires = tokenExpires,
                    SameSite = SameSiteMode.Strict,
                    Secure = true,
                    IsEssential = true
                }
            );

            this.Response.Cookies.Append(
                "TokenSignature",
                parts[2],
                new CookieOptions
                {
                    HttpOnly = true,
                    Expires = tokenExpires,
                    SameSite = SameSiteMode.Strict,
                    Secure = true,
                    IsEssential = true
                }
            );
        }

        private void SetRefreshTokenCookie(string token, DateTime expires)
        {
            var cookieOptions = new CookieOptions
            {
                HttpOnly = true,
                Expires = expires,
                IsEssential = true,
                SameSite = SameSiteMode.Strict,
                Secure = true
            };

            this.Response.Cookies.Append("RefreshToken",token,cookieOptions);
        }

        /// <summary>
        /// Delete expires each cookie by name on the response; all three are removed so no piece of
        /// either token remains in the browser.
        /// </summary>
        private void DeleteTokenCookies()
        {
            this.Response.Cookies.Delete("TokenHeaderPayload");
            this.Response.Cookies.Delete("TokenSignature");
            this.Response.Cookies.Delete("RefreshToken");
        }
    }
}
