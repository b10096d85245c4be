/*
 * Event data carrying the new Android profile state after a connection state change.
 */
using Android.Bluetooth;

namespace Core.BLE.EventArgs.Droid {
    public class DeviceConnectionProfileStateChangedEventArgs {
        public ProfileState ProfileState { get; set; }
    }
}
