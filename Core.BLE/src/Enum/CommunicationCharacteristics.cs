namespace Core.BLE.Enum
{
    /// <summary>
    /// Device information a caller may already know; the names, as strings, are the keys of the
    /// characteristics dictionary passed to a download, so a known value need not be read again.
    /// </summary>
    public enum CommunicationCharacteristics
    {
        ModelNumber,
        FirmwareVersion,
        HardwareVersion
    }
}
