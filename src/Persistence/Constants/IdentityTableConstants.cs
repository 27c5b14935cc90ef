/*
 * Schema and table names the entity configurations use for refresh tokens and companies.
 */
namespace TestMaker.Identity.Persistence.Constants
{
    public class IdentityTableConstants
    {
        public const string SchemaName = "identity";
        public const string RefreshTokenTableName = "RefreshTokens";
        public const string CompanyTableName = "Companies";
    }
}
