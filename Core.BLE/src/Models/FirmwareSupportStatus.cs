namespace Core.BLE.Models
{
    /// <summary>
    /// Tells whether connected firmware is too old, too new, or usable.
    /// </summary>
    public enum FirmwareSupportStatus
    {
        Supported,
        OldUnsupported,
        NewUnsupported,
        // Other names the app uses for the two unsupported cases.
        TooOld = OldUnsupported,
        FirmwareTooOld = OldUnsupported,
        TooNew = NewUnsupported,
        FirmwareTooNew = NewUnsupported
    }
}
