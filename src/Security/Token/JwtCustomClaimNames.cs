namespace TestMaker.Security.Token
{
    /// <summary>
    /// Claims that tokens carry beside the registered ones.
    /// </summary>
    public static class JwtCustomClaimNames
    {
        public const string ClientId = "clientId";
        public const string CompanyId = "companyId";
    }
}
