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
        /// <summary>
        /// Raised after StopScanning when the scan that stopped found at least one device.
        /// </summary>
        Discovered = 5,
        /// <summary>
        /// Bluetooth was turned off.
        /// </summary>
        Disabled = 6,
        // Other names the app uses for the scanning states.
        StartedScanning = StartScanning,
        Scanning = StartScanning,
        Scaning = StartScanning,
        StoppedScanning = StopScanning,
        Stopped = StopScanning,
        Idle = StopScanning,
    }
}
