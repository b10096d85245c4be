/*
 * Lists the Bluetooth adapter states, including turning on and turning off.
 */
namespace Core.BLE.Enum
{
    public enum BluetoothState
    {
        Unknown,
        Unavailable,
        Unauthorized,
        TurningOn,
        On,
        TurningOff,
        Off
    }
}
