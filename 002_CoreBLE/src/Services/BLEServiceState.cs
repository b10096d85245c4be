namespace Core.BLE.Services
{
    /// <summary>
    /// Values 1 and 2 are unused; the explicit numbers must stay as they are.
    /// </summary>
    public enum BLEServiceState
    {
        Unknown = 0,
        StartScanning = 3,
        StopScanning = 4,
    }
}
