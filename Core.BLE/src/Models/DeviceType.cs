namespace Core.BLE.Models
{
    /// <summary>
    /// Unknown comes last, so it is the highest value, not the default zero.
    /// </summary>
    public enum DeviceType
    {
        SmartRock2,
        SmartConcrete,
        EvraVel2,
        Unknown,
        // Names used by the app for the first and third types; same stored numbers.
        SmartRock = SmartRock2,
        EvraVel = EvraVel2
    }
}
