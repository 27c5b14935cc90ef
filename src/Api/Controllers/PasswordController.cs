/*
 * Password endpoints: an anonymous reset that takes a base64url-encoded email in the route and an
 * encoded token in the body, and an authenticated change that identifies the user from the
 * caller's claims.
 */
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;
using TestMaker.Framework.Exceptions;
using TestMaker.Identity.Contracts.Requests.Password;
using TestMaker.Identity.Contracts.Responses.Password;
using TestMaker.Identity.Persistence.Entities;

namespace TestMaker.Identity.Api.Controllers
{
    [Route("api/v1/[controller]")]
    [ApiController]
    public class PasswordController : Controller
    {
        private readonly IMediator _mediator;

        public PasswordController(IMediator mediator)
        {
            _mediator = mediator;
        }

        // PUT api/v1/password/reset-pwd/{id}
        [AllowAnonymous]
        [HttpPut("reset-pwd/{id}")]
        public Task<ResetPasswordResponse> ResetPassword([FromRoute] string id, [FromBody] ResetPasswordRequest request)
        {
            // The route id decodes to the email as UTF-8 text and must match request.Email
            // exactly, with an ordinal, case-sensitive comparison, or the request is rejected.
            id = Encoding.UTF8.GetString(Microsoft.AspNetCore.WebUtilities.WebEncoders.Base64UrlDecode(id));
            if( id != request.Email)
            {
                throw new RequestNotValidatedException("Wrong email");
            }

            // The token arrives base64url-encoded and is decoded in place before the handler sees
            // it.
            request.Token = Encoding.UTF8.GetString(Microsoft.AspNetCore.WebUtilities.WebEncoders.Base64UrlDecode(request.Token));

            return _mediator.Send(request);
        }

        [Authorize]
        // PUT api/v1/password/change-pwd
        [HttpPut("change-pwd")]
        public Task<ChangePasswordResponse> ChangePassword([FromBody] ChangePasswordRequest request)
        {
            // Overwrites any UserId sent in the body with the caller's NameIdentifier claim.
            request.UserId = this.HttpContext.User.FindFirstValue(ClaimTypes.NameIdentifier);

            return _mediator.Send(request);
        }
    }
}
