using System;

namespace Core.Utility.Exceptions
{
    /// <summary>
    /// The server refused the request as invalid (HTTP 400).
    /// </summary>
    public class BadRequestException : Exception, IException
    {
        public BadRequestException() : base("The request was rejected by the server.")
        {
        }

        public BadRequestException(string message) : base(message)
        {
        }

        public BadRequestException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
