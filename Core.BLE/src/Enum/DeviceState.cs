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
        Limited,

        // Added after Limited so the values above keep their numbers. The first four are states
        // of their own; the rest are other names the app uses for states listed above.
        Old,
        ConnectionFailed,
        ConnectionLost,
        DataReadCompleted,
        /// <summary>A booster that was connected directly and is not set up yet.</summary>
        Paired = Old,
        /// <summary>A booster that is scanning for sensors.</summary>
        PoweredOn = Scanning,
        /// <summary>A sensor that is connected and waits for commands.</summary>
        Waiting = Connected,
        ConnectionPending = Connecting,
        ConnectionSuccess = Connected,
        ConnectionFail = ConnectionFailed,
        ReadingInformation = ReadingDeviceInformation,
        ReadingData = ReadingLogData
    }
}
