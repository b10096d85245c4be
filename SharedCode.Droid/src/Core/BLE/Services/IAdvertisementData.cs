namespace Core.BLE.Services
{
    /// <summary>
    /// The parts of a device's advertisement that the scan reads: the manufacturer data (which
    /// carries the sensor's MAC address) and the advertised 128-bit service UUIDs, as raw bytes;
    /// null when the advertisement has none.
    /// </summary>
    public interface IAdvertisementData
    {
        byte[] ManufacturerData { get; }

        byte[] ServiceUuids { get; }
    }
}
