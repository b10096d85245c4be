using System;

namespace Core.Utility.Exceptions
{
    /// <summary>
    /// The access token was rejected by the server (HTTP 401). The user has to log in again.
    /// </summary>
    public class InvalidTokenException : Exception, IException
    {
        public InvalidTokenException() : base("The access token is invalid or has expired.")
        {
        }

        public InvalidTokenException(string message) : base(message)
        {
        }

        public InvalidTokenException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
