/*
 * Empty model type for the sensor-type selection scene, with no members.
 */
using SharedCode.UI.Models;

namespace SharedCode.UI.Scene.SelectSensorType
{
    public class SelectSensorTypeModel
    {
    }
}
