/*
 * Event payload that carries Bluetooth availability when an availability change is raised.
 */
using System;

namespace Core.BLE.EventArgs
{
    public class BluetoothAvailabilityChangedEventArgs : System.EventArgs
    {
        public BluetoothAvailability BluetoothAvailability { get; set; }
    }
}
