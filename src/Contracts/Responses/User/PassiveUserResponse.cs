using TestMaker.Framework.Web;

namespace TestMaker.Identity.Contracts.Responses.User
{
    /// <summary>
    /// Result of the user delete endpoint; adds no members to BaseResponse.
    /// </summary>
    public class PassiveUserResponse : BaseResponse
    {
    }
}
