/*
 * Role names kept as string constants so each role has one spelling.
 */
namespace TestMaker.Identity.Constants
{
    public static class RoleConstants
    {
        public const string SysAdmin = "sys-admin";
        public const string CompanyAdmin = "company-admin";
        public const string Editor = "editor";
        public const string Teacher = "teacher";
    }
}
