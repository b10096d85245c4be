using System;
using System.Collections.Generic;
using System.Linq;
using Core.DAL.DBModel;
using Core.Utility;
using Core.Utility.Chart;
using Core.Utility.Services;

namespace SharedCode.UI.Scene.DisplayGradientGraph
{
    /// <summary>
    /// Builds the series of the gradient analysis: each sensor's cable and body readings on one
    /// common time window, and the differential between all probes.
    /// </summary>
    public static class PopulateGraphHelper
    {
        /// <summary>
        /// Fills ShiftedTemperatureData (cable) and ShiftedHumiditiesData (body) of every sensor
        /// that has readings, keeping only the points inside the window where all those sensors
        /// logged; when their logs do not overlap, each keeps all its points. Sensors without
        /// readings are left out of the result.
        /// </summary>
        public static List<Sensor> PopulateGradientGraphData(List<Sensor> sensors)
        {
            var withData = (sensors ?? new List<Sensor>()).Where(s => s.LocalTemperaturesData != null && s.LocalTemperaturesData.Count > 0).ToList();
            if (withData.Count == 0)
            {
                return withData;
            }

            // Window in UTC seconds: the latest start and the earliest last point.
            long windowStart = withData.Max(s => s.StartTimeAt);
            long windowEnd = withData.Min(s => LastPointAt(s));
            bool hasOverlap = windowStart <= windowEnd;

            string unit = AppSettingValues.GetUnit() == UnitType.Metric ? StringService.GetLocalizedString("all_c_uppercase") : StringService.GetLocalizedString("all_f_uppercase");

            foreach (var sensor in withData)
            {
                long start = hasOverlap ? windowStart : sensor.StartTimeAt;
                long end = hasOverlap ? windowEnd : LastPointAt(sensor);
                sensor.ShiftedStartTime = start;
                sensor.ShiftedEndTime = end;
                sensor.ShiftedTemperatureData = ToPoints(sensor, sensor.LocalTemperaturesData, start, end, unit);
                sensor.ShiftedHumiditiesData = ToPoints(sensor, sensor.LocalHumiditiesData, start, end, unit);
            }

            return withData;
        }

        /// <summary>
        /// For every time that at least two series share, the spread between the highest and the
        /// lowest reading, e.g. cable 20.0, body 23.5 and another cable 21.0 give 3.5.
        /// </summary>
        public static List<ChartDataModel> PopulateDifferentialGraphData(List<List<ChartDataModel>> series)
        {
            var result = new List<ChartDataModel>();
            if (series == null)
            {
                return result;
            }

            var byTime = series.Where(s => s != null)
                .SelectMany(s => s)
                .Where(p => p.YValue.HasValue)
                // Readings logged in the same minute count as simultaneous.
                .GroupBy(p => new DateTime(p.XValue.Ticks - p.XValue.Ticks % TimeSpan.TicksPerMinute, p.XValue.Kind))
                .OrderBy(g => g.Key);

            foreach (var group in byTime)
            {
                if (group.Count() < 2)
                {
                    continue;
                }

                float spread = group.Max(p => p.YValue.Value) - group.Min(p => p.YValue.Value);
                result.Add(new ChartDataModel
                {
                    XValue = group.Key,
                    YValue = spread,
                    OriginalYValue = spread,
                    Unit = group.First().Unit,
                    SensorName = StringService.GetLocalizedString("gradient_differential")
                });
            }

            return result;
        }

        /// <summary>
        /// Time of the last reading: start plus one log interval (minutes) per reading after the
        /// first.
        /// </summary>
        private static long LastPointAt(Sensor sensor)
        {
            return sensor.StartTimeAt + (long)sensor.LogInterval * 60 * (sensor.TemperaturesData.Count - 1);
        }

        private static List<ChartDataModel> ToPoints(Sensor sensor, List<float> values, long start, long end, string unit)
        {
            var points = new List<ChartDataModel>();
            if (values == null)
            {
                return points;
            }

            for (int i = 0; i < values.Count; i++)
            {
                long time = sensor.StartTimeAt + (long)sensor.LogInterval * 60 * i;
                if (time < start || time > end)
                {
                    continue;
                }

                points.Add(new ChartDataModel
                {
                    XValue = DateTimeTool.GetLocalDatetimeFromUTCSeconds(time),
                    YValue = values[i],
                    OriginalYValue = values[i],
                    Unit = unit,
                    SensorName = sensor.Name
                });
            }

            return points;
        }
    }
}
