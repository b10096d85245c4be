/*
 * Carries the section, MAC address, the sensor and a created sensor, and the smart sensor device
 * for the new sensor scene.
 */
using Core.DAL.DBModel;
using Core.BLE.Models;

namespace SharedCode.UI.Scene.NewSensor
{
    public interface NewSensorDataStore
    {
        Section Section { get; set; }
        string MacAddress { get; set; }
        Sensor Sensor { get; set; }
        Sensor CreatedSensor { get; set; }
        SmartSensorDevice SmartSensorDevice { get; set; }
    }
}
