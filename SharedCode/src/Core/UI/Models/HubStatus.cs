namespace Core.UI.Models
{
    /// <summary>
    /// State of a phone used as a SmartHub, as sent to the cloud: battery readings and position.
    /// </summary>
    public class HubStatus
    {
        public string BatteryLevel { get; set; }
        public float BatteryTemperature { get; set; }
        public float BatteryVoltage { get; set; }
        public string ChangingStatus { get; set; }
        public Location GPS { get; set; }
        public string BatteryHealth { get; set; }
        public float BatteryCurrentAverage { get; set; }
        public float BatteryCurrentNow { get; set; }
    }
}
