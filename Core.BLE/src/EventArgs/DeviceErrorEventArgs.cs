/*
 * Event data carrying the affected device plus a text error message.
 */
namespace Core.BLE.EventArgs
{
    public class DeviceErrorEventArgs : DeviceEventArgs
    {
        public string ErrorMessage { get; set; }

        public DeviceErrorEventArgs()
        {
        }
    }
}
