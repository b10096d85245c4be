namespace Core.BLE
{
    /// <summary>
    /// Options for opening a connection to a device. The app sets none of them, so the default
    /// value, default(ConnectParameters), asks for the platform's usual connection.
    /// </summary>
    public struct ConnectParameters
    {
    }
}
