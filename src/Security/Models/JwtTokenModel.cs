using System;

namespace TestMaker.Security.Models
{
    /// <summary>
    /// A signed token and the UTC time it expires.
    /// </summary>
    public class JwtTokenModel
    {
        public string Token { get; set; }

        public DateTime Expires { get; set; }
    }
}
