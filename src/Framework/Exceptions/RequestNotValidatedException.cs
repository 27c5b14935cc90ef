using System;

namespace TestMaker.Framework.Exceptions
{
    /// <summary>
    /// The request was refused before it was handled; answered with 400.
    /// </summary>
    public class RequestNotValidatedException : Exception
    {
        public string[] Errors { get; }

        public RequestNotValidatedException(string message, string[] errors = null) : base(message)
        {
            Errors = errors;
        }
    }
}
