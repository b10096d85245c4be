/*
 * Carries the section that the BLE scanning scene works in.
 */
using Core.DAL.DBModel;

namespace SharedCode.UI.Scene.ScanBLESensors
{
    public interface ScanBLESensorsDataStore
    {
        Section section { get; set; }
    }
}
