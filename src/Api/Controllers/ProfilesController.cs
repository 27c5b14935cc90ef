/*
 * Authenticated profile endpoints that pass update-profile and change-email requests unchanged to
 * MediatR and return the handler's response; the class-level Authorize covers both actions.
 */
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.IdentityModel.Tokens;
using System;
using System.Security.Claims;
using System.Threading.Tasks;
using TestMaker.Identity.Contracts.Models.Account;
using TestMaker.Identity.Contracts.Requests.Account;
using TestMaker.Identity.Contracts.Requests.Profile;
using TestMaker.Identity.Contracts.Responses.Account;
using TestMaker.Identity.Contracts.Responses.Profile;

namespace TestMaker.Identity.Api.Controllers
{
    [Authorize]
    [Route("api/v1/[controller]")]
    [ApiController]
    public class ProfilesController : Controller
    {
        private readonly IMediator _mediator;

        public ProfilesController(IMediator mediator)
        {
            _mediator = mediator;
        }

        // PUT api/v1/profiles
        [HttpPut]
        public Task<UpdateProfileResponse> UpdateProfile([FromBody] UpdateProfileRequest request)
        {
            // No caller identity is added here, unlike change-pwd; the request goes to the handler
            // exactly as the client posted it.
            return _mediator.Send(request);
        }

        // PUT api/v1/profiles/change-email
        [HttpPut("change-email")]
        public async Task<ChangeMailResponse> ChangeEmail([FromBody] ChangeMailRequest request)
        {
            // EmailVerificationToken on this response is JsonIgnore, so it is dropped when the
            // response is serialized and never reaches the client in the body.
            var response = await _mediator.Send(request);

            return response;
        }

        
    }
}
