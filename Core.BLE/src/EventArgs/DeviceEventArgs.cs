/*
 * Event data naming the IBLEDevice involved, which is set through the property.
 */
using Core.BLE.Services;

namespace Core.BLE.EventArgs
{
    public class DeviceEventArgs: System.EventArgs
    {
        public IBLEDevice Device { get; set; }

        public DeviceEventArgs()
        {
        }
    }
}
