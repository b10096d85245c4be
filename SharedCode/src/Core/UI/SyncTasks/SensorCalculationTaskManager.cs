/*
 * Runs a sensor's calculation on a background task and copies the display values into a plain
 * result object, so callers get formatted strings, numbers and series without holding the sensor.
 * Each call reloads the sensor from the Production database by UUID. A missing sensor, or anything
 * the runner returns that is not a result object, gives null.
 */
using Core.DAL.DBModel;
using Core.DAL.DBServices;
using Core.Utility;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Core.UI.SyncTasks
{
    /// <summary>
    /// Snapshot of one calculation: localised display strings, nullable maturity and strength
    /// values, limit flags, and copies of the data series. A series stays null when the sensor had
    /// none.
    /// </summary>
    public class SensorCalculationTaskResult
    {
        public string MinimumTemperatureString;
        public string MaximumTemperatureString;
        public bool IsMinimumTemperatureLimitReached;
        public bool IsMaximumTemperatureLimitReached;
        public string MinimumHumidityString;
        public string MaximumHumidityString;
        public bool IsMinimumHumidityLimitReached;
        public string MaturityString;
        public string StrengthString;
        public string BodyTempMaturityString;
        public string BodyTempStrengthString;
        public float? Maturity;
        public float? BodyTempMaturity;
        public float? Strength;
        public float? BodyTempStrength;
        public bool IsStrengthLimitReached;
        public List<float> DataMaturity;
        public List<float> DataBodyTempMaturity;
        public List<float> DataStrength;
        public List<float> DataBodyTempStrength;
        /// <summary>
        /// Copied from the sensor's IndexPourtingAt after the calculation has run.
        /// </summary>
        public int? IndexPourtingAt;
    }

    public static class SensorCalculationTaskManager 
    {
        /// <summary>
        /// isBodyTemp is passed straight to Sensor.ExecuteCalculation; the result carries both the
        /// regular and the body-temperature values in either case.
        /// </summary>
        public static async Task<SensorCalculationTaskResult> ExecuteCalculation(string sensorUUID, bool isBodyTemp = false)
        {
            var response = await TaskManager.StartBackgroundTask(async token =>
            {
                var returnValue = new SensorCalculationTaskResult();
                Sensor sensor = new Sensor();

                DALServiceManager dalservicemanager = new DALServiceManager("Production");
                sensor = dalservicemanager.GetSensorByUUID(sensorUUID);

                if(sensor == null)
                {
                    return null;
                }

                sensor.ExecuteCalculation(isBodyTemp);

                returnValue.IndexPourtingAt = sensor.IndexPourtingAt;
                // Uses the sensor's own localised minimum when MinimumTemperature is set.
                // Otherwise it takes the minimum of the local readings with one decimal in
                // invariant culture; for example, readings 12.34 and 20.0 give "12.3". With no
                // readings it shows "-". The maximum on the next line follows the same order.
                returnValue.MinimumTemperatureString = sensor?.MinimumTemperature != null ? sensor.LocalMinimumTemperatureString : sensor.LocalTemperaturesData != null && sensor.LocalTemperaturesData.Count > 0 ? sensor.LocalTemperaturesData.Min().ToString("F1", CultureInfo.InvariantCulture) : "-";
                returnValue.MaximumTemperatureString = sensor?.MaximumTemperature != null ? sensor.LocalMaximumTemperatureString : sensor.LocalTemperaturesData != null && sensor.LocalTemperaturesData.Count > 0 ? sensor.LocalTemperaturesData.Max().ToString("F1", CultureInfo.InvariantCulture) : "-";
                returnValue.IsMinimumTemperatureLimitReached = sensor != null ? sensor.IsMinimumTemperatureLimitReached : false;
                returnValue.IsMaximumTemperatureLimitReached = sensor != null ? sensor.IsMaximumTemperatureLimitReached : false;
                // EvraVel shows the raw stored humidity to one decimal. Other apps use the
                // sensor's localised string.
                returnValue.MinimumHumidityString = sensor?.MinimumHumidity != null ? (GlobalValues.App != AppType.EvraVel ? sensor.LocalMinimumHumidityString : ((float)sensor.MinimumHumidity).ToString("0.0", CultureInfo.InvariantCulture)) : sensor.LocalHumiditiesData != null && sensor.LocalHumiditiesData.Count > 0 ? sensor.LocalHumiditiesData.Min().ToString("F1", CultureInfo.InvariantCulture) : "-";

                returnValue.IsMinimumHumidityLimitReached = sensor != null ? sensor.IsMinimumHumidityLimitReached : false;
                // Follows the same order as the minimum: EvraVel formats the stored maximum with
                // "0.0" and other apps use the localised string, then the maximum of the readings,
                // then "-".
                returnValue.MaximumHumidityString = sensor?.MaximumHumidity != null ? (GlobalValues.App != AppType.EvraVel ? sensor.LocalMaximumHumidityString : ((float)sensor.MaximumHumidity).ToString("0.0", CultureInfo.InvariantCulture)) : sensor.LocalHumiditiesData != null && sensor.LocalHumiditiesData.Count > 0 ? sensor.LocalHumiditiesData.Max().ToString("F1", CultureInfo.InvariantCulture) : "-";
                returnValue.MaturityString = sensor != null ? sensor.LocalMaturityString : "";
                returnValue.BodyTempMaturityString = sensor != null ? sensor.LocalBodyTempMaturityString : "";
                returnValue.StrengthString = sensor != null ? sensor.LocalStrengthString : "";
                returnValue.BodyTempStrengthString = sensor != null ? sensor.LocalBodyTempStrengthString : "";
                // The raw numbers are copied as they are and may be null; they have no text
                // fallback like the strings.
                returnValue.Maturity = sensor.Maturity;
                returnValue.BodyTempMaturity = sensor.BodyTempMaturity;
                returnValue.Strength = sensor.Strength;
                returnValue.BodyTempStrength = sensor.BodyTempStrength;
                returnValue.IsStrengthLimitReached = sensor != null ? sensor.IsStrengthLimitReached : false;

                // Each series is copied into a new list, so the result does not share the sensor's
                // list instance.
                if (sensor.LocalMaturityData != null)
                {
                    returnValue.DataMaturity = new List<float>(sensor.LocalMaturityData);
                }

                if (sensor.LocalStrengthData != null)
                {
                    returnValue.DataStrength = new List<float>(sensor.LocalStrengthData);
                }

                if (sensor.LocalBodyTempMaturityData != null)
                {
                    returnValue.DataBodyTempMaturity = new List<float>(sensor.LocalBodyTempMaturityData);
                }

                if (sensor.LocalBodyTempStrengthData != null)
                {
                    returnValue.DataBodyTempStrength = new List<float>(sensor.LocalBodyTempStrengthData);
                }

                sensor = null;

                return returnValue;
            }, null, 5);
            // The as-cast turns a null or an exception object from the runner into a null result.
            return response as SensorCalculationTaskResult;
        }
    }
}
