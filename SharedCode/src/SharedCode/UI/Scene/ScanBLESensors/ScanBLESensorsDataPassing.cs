/*
 * Gives access to the BLE scanning scene's data store through one settable property.
 */
namespace SharedCode.UI.Scene.ScanBLESensors
{
    public interface ScanBLESensorsDataPassing
    {
        ScanBLESensorsDataStore DataStore { get; set; }
        
    }
}
