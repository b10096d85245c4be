/*
 * Event data carrying the new DeviceState of a device.
 */
using Core.BLE.Enum;

namespace Core.BLE.EventArgs
{
    public class DeviceStateChangedEventArgs : System.EventArgs
    {
        public DeviceState deviceState { get; set; }
    }
}
