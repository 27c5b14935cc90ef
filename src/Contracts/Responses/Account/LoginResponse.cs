/*
 * Login result; its Data holds the token, refresh token and expiry that are set as cookies.
 */
using TestMaker.Framework.Web;
using TestMaker.Identity.Contracts.Models.Account;

namespace TestMaker.Identity.Contracts.Responses.Account
{
    public class LoginResponse : BaseResponse<UserWithTokenModel>
    {
        public LoginResponse()
        {
        }
    }
}
