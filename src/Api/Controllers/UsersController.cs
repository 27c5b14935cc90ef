/*
 * User administration endpoints for register, paged listing, password-reset tokens, activation and
 * deactivation, each forwarding or building a MediatR request. The class-level role requirement
 * applies to every action here, so only callers in the company-admin role reach them.
 */
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.IdentityModel.Tokens;
using System.Security.Claims;
using System.Threading.Tasks;
using TestMaker.Identity.Constants;
using TestMaker.Identity.Contracts.Models.Account;
using TestMaker.Identity.Contracts.Requests.Account;
using TestMaker.Identity.Contracts.Requests.User;
using TestMaker.Identity.Contracts.Responses.Account;
using TestMaker.Identity.Contracts.Responses.User;

namespace TestMaker.Identity.Api.Controllers
{
    [Route("api/v1/[controller]")]
    [ApiController]
    [Authorize(Roles = RoleConstants.CompanyAdmin)]
    public class UsersController : Controller
    {
        private readonly IMediator _mediator;

        public UsersController(IMediator mediator)
        {
            _mediator = mediator;
        }

        // POST api/v1/users/new
        [HttpPost("new")]
        public Task<RegisterResponse> Register([FromBody] RegisterRequest request)
        {
            return _mediator.Send(request);
        }

        // Get api/v1/users
        [HttpGet]
        public Task<ListUserResponse> Get([FromQuery] ListUserRequest request)
        {
            // Query-string values bind onto the ListUserRequest properties.
            return _mediator.Send(request);
        }

        // PUT api/v1/users/reset-pwd-token/{id}
        [HttpPut("reset-pwd-token/{id}")]
        public Task<GeneratePasswordResetTokenResponse> ResetPwdToken([FromRoute] string id)
        {
            // The generated token comes back in the response body, because
            // GeneratePasswordResetTokenResponse does not hide it from serialization.
            return _mediator.Send(new GeneratePasswordResetTokenRequest{ UserId = id });
        }

        // PUT api/v1/users/activate/{id}
        [HttpPut("activate/{id}")]
        public Task<ActivateUserResponse> Activate([FromRoute] string id)
        {
            return _mediator.Send(new ActivateUserRequest{ UserId = id });
        }

        // DELETE api/v1/users/{id}
        [HttpDelete("{id}")]
        public Task<PassiveUserResponse> Delete([FromRoute] string id)
        {
            // DELETE maps to PassiveUserRequest rather than a removal request; the route id
            // becomes UserId unchanged.
            return _mediator.Send(new PassiveUserRequest{ UserId = id });
        }
    }
}
