/*
 * Event payload that carries the service manager state to subscribers.
 */
using System;

namespace Core.BLE.EventArgs
{
    public class BLEServiceManagerStateChangedEventArgs : System.EventArgs
    {
        public BLEServiceManagerState BLEServiceManagerState { get; set; }
    }
}
