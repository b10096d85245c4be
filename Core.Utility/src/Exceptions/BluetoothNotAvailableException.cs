using System;

namespace Core.Utility.Exceptions
{
    /// <summary>
    /// Bluetooth is off, missing or not permitted, so a scan cannot start.
    /// </summary>
    public class BluetoothNotAvailableException : Exception
    {
        public BluetoothNotAvailableException() : base("Bluetooth is not available.")
        {
        }

        public BluetoothNotAvailableException(string message) : base(message)
        {
        }

        public BluetoothNotAvailableException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
