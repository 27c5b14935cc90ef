namespace TestMaker.Security.Token
{
    /// <summary>
    /// Signing key, issuer, audience and lifetime of the issued tokens.
    /// </summary>
    public class JwtConfig
    {
        public string Key { get; set; }

        public string Issuer { get; set; }

        public string Audience { get; set; }

        public int ExpiresInMinutes { get; set; }
    }
}
