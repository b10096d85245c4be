/*
 * Flags for a characteristic's properties, one bit each as in Bluetooth GATT, so several combine
 * with bitwise OR.
 */
using System;

namespace Core.BLE.Enum
{
    [Flags]
    public enum DeviceCharacteristicPropertyType
    {
        Broadcast = 0x01,
        Read = 0x02,
        WriteWithoutResponse = 0x04,
        Write = 0x08,
        Notify = 0x10,
        Indicate = 0x20,
        AuthenticatedSignedWrites = 0x40,
        ExtendedProperties = 0x80
    }
}
