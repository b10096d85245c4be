namespace Core.Utility
{
    /// <summary>
    /// BLE scanning mode, stored as an int by AppSettingValues. Generic is 0, the value read when
    /// nothing was stored yet. Unknown is never stored: passed to a scan it means "use the stored
    /// setting".
    /// </summary>
    public enum ScanningType
    {
        Unknown = -1,
        Generic = 0,
        BLEOnly = 1,
        FromFileOrBLE = 2,
        AutoConnected = 3,
        AutoScanning = 4,
        ScanningForDownloading = 5,
        Active = 6,
        Booster = 7,
        NotVerification = 8,
        SmartHub = 9,
    }
}
