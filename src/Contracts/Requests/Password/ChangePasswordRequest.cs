/*
 * Carries old and new passwords; UserId is marked JsonIgnore, so System.Text.Json never reads it
 * from the body and it must be assigned in code.
 */
using System.Text.Json.Serialization;
using MediatR;
using TestMaker.Identity.Contracts.Responses.Password;

namespace TestMaker.Identity.Contracts.Requests.Password
{
    public class ChangePasswordRequest : IRequest<ChangePasswordResponse>
    {
        [JsonIgnore]
        public string UserId { get; set; }

        public string OldPassword { get; set; }

        public string NewPassword { get; set; }
    }
}
