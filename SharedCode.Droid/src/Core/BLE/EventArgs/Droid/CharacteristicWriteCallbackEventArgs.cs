/*
 * Event data for a finished characteristic write: the characteristic, plus an Exception derived
 * from the write's GATT status.
 */
using System;
using Android.Bluetooth;

namespace Core.BLE.EventArgs.Droid {
    public class CharacteristicWriteCallbackEventArgs : System.EventArgs {
        public BluetoothGattCharacteristic Characteristic { get; set; }
        public Exception Exception { get; set; }
    }
}
