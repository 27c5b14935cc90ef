using TestMaker.Security.Models;

namespace TestMaker.Security
{
    /// <summary>
    /// Who calls the current request, and from where.
    /// </summary>
    public interface ISecurityContext
    {
        /// <summary>
        /// The signed-in user, or null when nobody is signed in.
        /// </summary>
        UserAudienceModel CurrentUser { get; }

        string RemoteIpAddress { get; }
    }
}
