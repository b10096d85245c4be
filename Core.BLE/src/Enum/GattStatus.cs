/*
 * Names two status codes: unrecognized command and invalid starting log count.
 */
using System;

namespace Core.BLE.Enum
{
    public enum GattStatus
    {
        UnrecognizedCommand = 0x80,
        InvalidStartingLogCount = 0x81
    }
}
