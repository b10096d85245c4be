namespace Core.BLE.Models
{
    /// <summary>
    /// A sensor heard through a booster: its MAC address, the last signal the booster relayed for
    /// it, and when that signal arrived (local time stamp in seconds).
    /// </summary>
    public class BoosterSensor
    {
        public string MacAddress { get; set; }

        public int? Rssi { get; set; }

        public long SignalLastUpdated { get; set; }
    }
}
