using System;
using Android.Bluetooth;
using Core.BLE.Exceptions;

namespace Core.BLE.Services.Droid {
    public partial class GattCallback {
        /// <summary>
        /// Null for Success; any other status becomes a GattStatusException carrying the status
        /// code (the device's own codes, such as 0x80 for an unrecognized command, keep their
        /// value).
        /// </summary>
        private static Exception GetExceptionFromGattStatus(GattStatus status) {
            if (status == GattStatus.Success) {
                return null;
            }

            return new GattStatusException { GattStatus = (Core.BLE.Enum.GattStatus)(int)status };
        }
    }
}
