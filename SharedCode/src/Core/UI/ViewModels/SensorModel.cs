namespace Core.UI.ViewModels
{
    /// <summary>
    /// Values of AppProperties.SensorType: SmartRockSensor is the value older versions stored for
    /// the Bluetooth sensors, which are SmartRock2 (SmartCompactor2) now.
    /// </summary>
    public static class SensorModel
    {
        public const int SmartRockSensor = 3;
        public const int SmartCompactor2 = (int)Core.Utility.SensorType.SmartRock2;
    }
}
