namespace Core.BLE.Enum
{
    /// <summary>
    /// Covers booster and sensor states in one enum; values are implicit, so inserting a member
    /// renumbers all that follow it.
    /// </summary>
    public enum DeviceState
    {
        Scanning,
        StoppedScanning,
        BoosterDisconnected,
        Disconnected,
        BoosterConnected,
        Connecting,
        Connected,
        Locked,
        ReadingDeviceInformation,
        DownloadingData,
        Unlocked,
        Unlocking,
        BufferTimeTick,
        ReadingLogData,
        Limited
    }
}
