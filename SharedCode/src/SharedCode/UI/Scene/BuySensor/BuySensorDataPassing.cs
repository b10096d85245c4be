/*
 * Exposes the buy sensor data store so it can be read or replaced.
 */
namespace SharedCode.UI.Scene.BuySensor
{
    public interface BuySensorDataPassing
    {
        BuySensorDataStore DataStore { get; set; }
    }
}
