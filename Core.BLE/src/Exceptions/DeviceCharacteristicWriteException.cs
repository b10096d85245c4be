/*
 * Exception that carries only a message, for a failed characteristic write.
 */
using System;

namespace Core.BLE.Exceptions
{
    public class DeviceCharacteristicWriteException : Exception
    {
        public DeviceCharacteristicWriteException(string message) : base(message)
        {
        }
    }
}
