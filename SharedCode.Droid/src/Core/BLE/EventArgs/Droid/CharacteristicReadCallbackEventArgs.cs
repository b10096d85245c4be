/*
 * Event data carrying the GATT characteristic whose value was read or reported.
 */
using System;
using Android.Bluetooth;

namespace Core.BLE.EventArgs.Droid {
    public class CharacteristicReadCallbackEventArgs : System.EventArgs {
        public BluetoothGattCharacteristic Characteristic { get; set; }
    }
}
