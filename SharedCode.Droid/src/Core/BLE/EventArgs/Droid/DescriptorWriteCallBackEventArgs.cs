/*
 * Event data for a finished descriptor write: the descriptor, plus an Exception derived from its
 * GATT status.
 */
using System;
using Android.Bluetooth;

namespace Core.BLE.EventArgs.Droid {
    public class DescriptorWriteCallBackEventArgs : System.EventArgs {
        public BluetoothGattDescriptor Descriptor { get; set; }
        public Exception Exception { get; set; }
    }
}
