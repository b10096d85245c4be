/*
 * Converts the app's characteristic write type to Android's GattWriteType: WithoutResponse becomes
 * NoResponse and WithResponse becomes Default.
 */
using System;
using Core.BLE.Enum;

namespace Core.BLE.Extentions.Droid {
    static class CharacteristicWriteTypeExtension {
        public static Android.Bluetooth.GattWriteType ToNative(this CharacteristicWriteType writeType) {
            switch (writeType) {
                case CharacteristicWriteType.WithoutResponse:
                    return Android.Bluetooth.GattWriteType.NoResponse;
                case CharacteristicWriteType.WithResponse:
                    return Android.Bluetooth.GattWriteType.Default;
                default: {
                    // Any other value, such as an undefined integer cast to the enum, throws
                    // instead of picking a write type.
                    throw new ArgumentOutOfRangeException(nameof(writeType));
                }
            }
        }
    }
}
