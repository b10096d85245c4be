/*
 * Abstracts one BLE characteristic: its id, value bytes, property flags, a settable write type,
 * read, write and update checks, and an untyped ToNative.
 */
using Core.BLE.Enum;
using System;

namespace Core.BLE.Services
{
    public interface IBLECharacteristic
    {
        Guid Id { get; }

        byte[] Value { get; }
        
        DeviceCharacteristicPropertyType Properties { get; }

        CharacteristicWriteType WriteType { get; set; }

        bool CanRead { get; }

        bool CanWrite { get; }

        bool CanUpdate { get; }

        object ToNative();
    }
}
