namespace Core.BLE.Models
{
    /// <summary>
    /// Byte-sized so it can be read directly from a characteristic byte; 0xff stands for an
    /// unrecognised status.
    /// </summary>
    public enum SensorStatus : byte
    {
        Idle = 0,
        Active = 1,
        Inactive = 2,
        Busy = 3,
        Ack = 4,
        Nack = 5,
        Unknown = 0xff,
        /// <summary>
        /// The app's name for Active: the sensor is logging.
        /// </summary>
        Recording = Active
    };
}
