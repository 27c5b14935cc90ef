using System;

namespace TestMaker.Framework.Exceptions
{
    /// <summary>
    /// The refresh token is unknown, spent, expired or issued to another client; answered with 401.
    /// </summary>
    public class InvalidRefreshTokenException : Exception
    {
        public InvalidRefreshTokenException(string message) : base(message)
        {
        }
    }
}
