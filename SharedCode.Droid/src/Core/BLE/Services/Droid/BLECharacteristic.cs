/*
 * Adapts an Android GATT characteristic to the shared characteristic base by exposing its id,
 * value and property flags.
 */
using System;
using Android.Bluetooth;
using Core.Utility.Extentions;
using Core.BLE.Services;
using Core.BLE.Enum;

namespace Core.BLE.Services.Droid
{
    public class BLECharacteristic : BLECharacteristicBase
    {
        /// <summary>
        /// This is the standard Client Characteristic Configuration descriptor (0x2902) in
        /// Bluetooth base-UUID form.
        /// </summary>
        public readonly static Java.Util.UUID NotifyDescriptorId = Java.Util.UUID.FromString("00002902-0000-1000-8000-00805f9b34fb");

        readonly BluetoothGattCharacteristic nativeCharacteristic;

        public BLECharacteristic(BluetoothGattCharacteristic characteristic)
        {
            nativeCharacteristic = characteristic ?? throw new ArgumentNullException("characteristic");
        }

        public Java.Util.UUID UUID => nativeCharacteristic.Uuid;

        public override Guid Id => nativeCharacteristic.Uuid.ToString().ToGuid();

        /// <summary>
        /// An empty array stands in for a characteristic with no value yet.
        /// </summary>
        public override byte[] Value => nativeCharacteristic.GetValue() ?? new byte[] { };

        /// <summary>
        /// The Android property bits are cast straight to the enum, so its values must match those
        /// bits.
        /// </summary>
        public override DeviceCharacteristicPropertyType Properties => (DeviceCharacteristicPropertyType)nativeCharacteristic.Properties;
        
        public override object ToNative()
        {
            return nativeCharacteristic;
        }
    }
}
