using System;
using Core.BLE.Enum;

namespace Core.BLE.Services
{
    /// <summary>
    /// Platform-neutral part of a GATT characteristic: a platform subclass gives the id, the value,
    /// the property flags and the native object; the write type and the Can* answers follow from
    /// the flags.
    /// </summary>
    public abstract class BLECharacteristicBase : IBLECharacteristic
    {
        private CharacteristicWriteType writeType = CharacteristicWriteType.Default;

        public abstract Guid Id { get; }

        public abstract byte[] Value { get; }

        public abstract DeviceCharacteristicPropertyType Properties { get; }

        /// <summary>
        /// Default stands for what the flags allow: a write without response when only
        /// WriteWithoutResponse is set, else a write with response.
        /// </summary>
        public CharacteristicWriteType WriteType
        {
            get
            {
                if (writeType != CharacteristicWriteType.Default)
                    return writeType;

                return Properties.HasFlag(DeviceCharacteristicPropertyType.Write) || !Properties.HasFlag(DeviceCharacteristicPropertyType.WriteWithoutResponse)
                    ? CharacteristicWriteType.WithResponse
                    : CharacteristicWriteType.WithoutResponse;
            }
            set { writeType = value; }
        }

        public bool CanRead => Properties.HasFlag(DeviceCharacteristicPropertyType.Read);

        public bool CanWrite => Properties.HasFlag(DeviceCharacteristicPropertyType.Write)
            || Properties.HasFlag(DeviceCharacteristicPropertyType.WriteWithoutResponse);

        public bool CanUpdate => Properties.HasFlag(DeviceCharacteristicPropertyType.Notify)
            || Properties.HasFlag(DeviceCharacteristicPropertyType.Indicate);

        public abstract object ToNative();
    }
}
