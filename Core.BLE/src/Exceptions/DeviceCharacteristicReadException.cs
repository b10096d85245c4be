/*
 * Exception that carries only a message, for a failed characteristic read.
 */
using System;

namespace Core.BLE.Exceptions
{
    public class DeviceCharacteristicReadException : Exception
    {
        public DeviceCharacteristicReadException(string message) : base(message)
        {
        }
    }
}
