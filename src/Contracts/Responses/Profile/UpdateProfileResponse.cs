using TestMaker.Framework.Web;
using TestMaker.Identity.Contracts.Models.Account;
using TestMaker.Identity.Contracts.Models.Profile;

namespace TestMaker.Identity.Contracts.Responses.Profile
{
    /// <summary>
    /// Returns the updated user.
    /// </summary>
    public class UpdateProfileResponse : BaseResponse<UserModel>
    {

    }
}
