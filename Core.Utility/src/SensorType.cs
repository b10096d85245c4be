namespace Core.Utility
{
    /// <summary>
    /// Kind of sensor the app works with, stored as an int in AppProperties.SensorType. 0 is what
    /// an unset setting reads as, so every "not chosen yet" name is 0. SR3 sensors are tagged by
    /// QR code (1); SmartRock 2 sensors are found over BLE (2). A fresh install stores BLEOnly
    /// (App start, before the terms are accepted): no type is chosen yet and sensors are found by
    /// BLE scan alone, so the sensor type choice is offered after the terms.
    /// </summary>
    public enum SensorType
    {
        Uninitialized = 0,
        SR3 = 1,
        SmartRock2 = 2,

        Unknown = Uninitialized,
        Invalid = Uninitialized,
        TaggSensor = SR3,
        SR2 = SmartRock2,
        SmartRock = SmartRock2,
        BLEOnly = Uninitialized,
    }
}
