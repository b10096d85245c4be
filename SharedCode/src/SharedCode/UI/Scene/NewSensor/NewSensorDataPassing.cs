/*
 * Gives access to the new sensor scene's data store through one settable property.
 */
namespace SharedCode.UI.Scene.NewSensor
{
    public interface NewSensorDataPassing
    {
        NewSensorDataStore DataStore { get; set; }
    }
}
