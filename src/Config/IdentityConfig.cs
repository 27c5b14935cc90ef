/*
 * Holds two password settings, one per administrator account.
 */
namespace TestMaker.Identity.Config
{
    public class IdentityConfig
    {
        public string SysAdminPassword { get; set; }

        public string DefaultAdminPassword { get; set; }
    }
}
