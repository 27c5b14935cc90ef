using System;

namespace TestMaker.Framework.Exceptions
{
    /// <summary>
    /// The requested resource does not exist for the caller; answered with 404.
    /// </summary>
    public class ResourceNotFoundException : Exception
    {
        public ResourceNotFoundException(string message) : base(message)
        {
        }
    }
}
