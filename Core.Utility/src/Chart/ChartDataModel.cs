using System;

namespace Core.Utility.Chart
{
    /// <summary>
    /// One point of a chart series. YValue is what is plotted (possibly scaled, e.g. divided by
    /// 1000); OriginalYValue keeps the reading as it is shown in tooltips, with Unit beside it.
    /// </summary>
    public class ChartDataModel
    {
        public DateTime XValue { get; set; }

        public float? YValue { get; set; }

        public float OriginalYValue { get; set; }

        public string Unit { get; set; }

        /// <summary>
        /// Name of the sensor the point belongs to, when a chart shows several sensors.
        /// </summary>
        public string SensorName { get; set; }
    }
}
