/*
 * Exception for an unreachable network, with a default message plus the usual message and
 * inner-exception constructors.
 */
using System;

namespace Core.Utility.Exceptions
{
    /// <summary>
    /// The server could not be reached.
    /// </summary>
    public class NetworkException : Exception, IException
    {
        /// <summary>
        /// The default message is used when none is given.
        /// </summary>
        public NetworkException() : base("The network is not available.")
        {
        }

        public NetworkException(string message) : base(message)
        {
        }

        public NetworkException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
