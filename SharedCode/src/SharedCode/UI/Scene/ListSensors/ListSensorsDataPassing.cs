/*
 * Gives access to the sensor list scene's data store through one settable property.
 */
namespace SharedCode.UI.Scene.ListSensors
{
    public interface ListSensorsDataPassing
    {
        ListSensorsDataStore DataStore { get; set; }

    }
}
