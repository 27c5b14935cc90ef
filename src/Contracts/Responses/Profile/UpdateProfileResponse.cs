/*
 * Profile-update result carrying a UserModel as its data and nothing else.
 */
using TestMaker.Framework.Web;
using TestMaker.Identity.Contracts.Models.Account;

namespace TestMaker.Identity.Contracts.Responses.Profile
{
    public class UpdateProfileResponse : BaseResponse<UserModel>
    {

    }
}
