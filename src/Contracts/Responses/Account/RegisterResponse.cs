/*
 * Extends BaseResponse of UserModel with a password reset token, which is serialized.
 */
using TestMaker.Framework.Web;
using TestMaker.Identity.Contracts.Models.Account;

namespace TestMaker.Identity.Contracts.Responses.Account
{
    public class RegisterResponse : BaseResponse<UserModel>
    {
         public string PasswordResetToken { get; set; }
    }
}
