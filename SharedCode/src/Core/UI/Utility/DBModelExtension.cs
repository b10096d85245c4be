/*
 * Converts between stored database models and in-app models. A Sensor row becomes a
 * SmartSensorDevice subclass chosen by its stored integer device type, the sensor type is derived
 * from the model number, and concrete mixes are copied field by field, with localization applied
 * after the copy or removed before it.
 */
using System.Linq;
using Core.BLE.Models;
using Core.DAL.DBModel;
using Core.UI.Models;
using Core.Utility;

namespace Core.UI.Utility
{
    public static class DBModelExtension
    {
        public static SmartSensorDevice ToSmartSensor(this Sensor sensor)
        {
            Section section = sensor.Section;
            Project project = section?.Project;

            SmartSensorDevice dev = null;
            // The stored int is cast to DeviceType; any value other than the three listed cases
            // returns null, so callers must handle a null device.
            switch (sensor.GetDeviceType())
            {
                case DeviceType.EvraVel:
                    dev = new EvraVelDevice();
                    break;
                case DeviceType.SmartRock:
                    // A SmartRock whose lowercased name contains any filter string becomes a
                    // BoosterDevice, so filter entries only match if written in lowercase.
                    if (!string.IsNullOrEmpty(sensor.Name)
                        && GTConstant.BoosterDeviceFilters.Any(str => sensor.Name.ToLower().Contains(str)))
                    {
                        dev = new BoosterDevice();
                    }
                    else
                        dev = new SmartRockDevice();
                    break;
                case DeviceType.SmartConcrete:
                    dev = new SmartConcreteDevice();
                    break;
                default:
                    return null;
            }
            dev.MacAddress = sensor.MacAddress;
            dev.SensorName = sensor.Name;
            // A missing section or project adds nothing to the string, so a sensor with no section
            // gets the path " > ".
            dev.SensorPath = project?.Name + " > " + section?.Name;
            dev.ModelNumber = sensor.ModelNumber;
            dev.HardwareVersion = sensor.HardwareVersion;
            return dev;
        }

        public static SensorType GetSensorType(this SmartSensorDevice device)
        {
            // A null model number gives SR2, the same result as any model number not recognized as
            // SR3.
            if (device.ModelNumber != null)
            {
                if (GlobalValues.IsSR3Sensor(device.ModelNumber))
                    return SensorType.SR3;// Wireless sensor(SR3 type)
                return SensorType.SR2;// Wired sensor(SR2 type)
            }
            return SensorType.SR2;// Wired sensor(SR2 type)
        }

        public static void SetDeviceType(this Sensor sensor, DeviceType type)
        {
            sensor.DeviceType = (int)type;
        }

        public static DeviceType GetDeviceType(this Sensor sensor)
        {
            return (DeviceType)sensor.DeviceType;
        }

        public static LocalConcreteMix ToLocalConcreteMix(this ConcreteMix mix)
        {
            LocalConcreteMix localMix = new LocalConcreteMix();
            VersusTool<ConcreteMix, LocalConcreteMix>.CopyPrimitiveFields(mix, localMix);
            localMix.Localize();
            return localMix;
        }

        public static ConcreteMix ToConcreteMix(this LocalConcreteMix localMix)
        {
            // Delocalize runs before the copy so the copied fields are in their delocalized form.
            localMix.Delocalize();
            ConcreteMix mix = new ConcreteMix();
            VersusTool<LocalConcreteMix, ConcreteMix>.CopyPrimitiveFields(localMix, mix);
            return mix;
        }
    }
}
