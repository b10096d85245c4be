/*
 * Event payload that carries a service's state when that state changes.
 */
using Core.BLE.Services;
using System;

namespace Core.BLE.EventArgs
{
    public class BLEServiceStateChangedEventArgs : System.EventArgs
    {
        public BLEServiceState BLEServiceState { get; set; }
    }
}
