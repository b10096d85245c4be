namespace Core.Utility.Services
{
    /// <summary>
    /// Facts about the phone the app runs on. DeviceUUID identifies this install and is sent to
    /// the server with shares and diagnostics.
    /// </summary>
    public interface IDeviceInformation
    {
        string Model { get; }

        string Version { get; }

        string Platform { get; }

        string DeviceType { get; }

        string DeviceUUID { get; }

        bool IsAndroid { get; }
    }
}
