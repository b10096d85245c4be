using System;
using System.Collections.Generic;
using System.Linq;
using Core.Utility.Chart;

namespace SharedCode.UI.Scene.ViewSensorData
{
    /// <summary>
    /// Builds chart series and axis bounds from raw sensor readings.
    /// </summary>
    public static class ViewSensorHelper
    {
        /// <summary>
        /// mainFloatPoints must be non-empty and non-null; Max() throws on an empty list. Points
        /// are spaced intervalMinute apart starting at StartTime.
        /// </summary>
        public static DisplayedGraph GetDisplayedGraphData(List<float> mainFloatPoints,
            DateTime StartTime = default, int intervalMinute = 0,
            string dataUnitMain = null, double? thresholdLowerValueMain = null, double? thresholdUpperValueMain = null,
            List<float> secondaryFloatPoints = null, string dataUnitSecondary = null)
        {
            DateTime nextTime = StartTime;
            // A default StartTime means none was given, so the series starts at the current time.
            if (nextTime.Equals(default(DateTime)))
            {
                nextTime = DateTime.Now;
            }

            if (intervalMinute == 0)
            {
                // Zero interval falls back to 30 minutes; a negative interval is used as given and
                // runs time backwards.
                intervalMinute = 30;
            }

            DisplayedGraph displayedData = new DisplayedGraph();
            displayedData.ChartDataMain = new List<ChartDataModel>();

            //hasSetOfData is true when we have 2 sets of unity (for temperature)
            int secondaryCount = secondaryFloatPoints != null ? secondaryFloatPoints.Count() : 0;
            // The secondary list is created only when there are secondary points, so it stays null
            // otherwise.
            bool hasSetOfData = secondaryCount > 0;
            if (hasSetOfData)
            {
                displayedData.ChartDataSecondary = new List<ChartDataModel>();
            }

            var yAxisMain = new List<float>();
            var yAxisSecondary = new List<float>();

            //If the largest value in the main list is at least 1000 then the main unity should be converted
            bool shouldConvertBaseData = mainFloatPoints.Max() >= 1000;

            for (int i = 0; i < mainFloatPoints.Count(); i++)
            {
                //Main values
                var mainValue = mainFloatPoints[i];
                var chartDataModel = new ChartDataModel();
                displayedData.ChartDataMain.Add(chartDataModel);
                chartDataModel.XValue = nextTime;
                // OriginalYValue keeps the unscaled reading with display rounding; YValue below
                // may be divided by 1000.
                chartDataModel.OriginalYValue = GetPrecisionedData(mainValue);

                if (mainFloatPoints != null && dataUnitMain != null)
                {
                    chartDataModel.Unit = dataUnitMain;
                }

                //Value to use as the points to draw
                chartDataModel.YValue = shouldConvertBaseData
                                    ? mainValue / 1000 : mainValue;

                yAxisMain.Add((float)chartDataModel.YValue);

                float? secondaryValue = null;
                // A secondary list shorter than the main one just stops early; extra secondary
                // points beyond the main count are ignored.
                if (i < secondaryCount)
                {
                    secondaryValue = secondaryFloatPoints == null
                                ? (float?)null : secondaryFloatPoints.ElementAt(i);
                }

                if (secondaryValue != null)
                {
                    var chartSecondaryDataModel = new ChartDataModel();
                    displayedData.ChartDataSecondary.Add(chartSecondaryDataModel);
                    // The secondary series is scaled by the main series' decision, so both share
                    // one axis scale. E.g. main max 2500 turns secondary 800 into 0.8.
                    chartSecondaryDataModel.YValue = shouldConvertBaseData
                                                        ? (float)secondaryValue / 1000 : (float)secondaryValue;
                    chartSecondaryDataModel.XValue = nextTime;

                    if(secondaryFloatPoints != null && dataUnitMain != null)
                    {
                        // Main unit is a fallback, overridden by dataUnitSecondary when given.
                        chartSecondaryDataModel.Unit = dataUnitMain;
                    }

                    chartSecondaryDataModel.OriginalYValue = GetPrecisionedData((float)secondaryValue);

                    if (dataUnitSecondary != null)
                    {
                        chartSecondaryDataModel.Unit = dataUnitSecondary;
                    }

                    yAxisSecondary.Add((float)chartSecondaryDataModel.YValue);
                }

                //Next Date
                nextTime = nextTime.AddMinutes(intervalMinute);
            }

            //always put the set with main unit in yAxis list
            if (yAxisMain != null && yAxisMain.Any())
            {
                //Our goal is to make the boundaries beneath the lower threshold a little bit
                //smaller than it is. That's done multiplying by 0.95 if thresLowValMain is
                //positive and by 1.05 if otherwise. Same goes for upper threshold value
                //but the value will be 1.05 if it's positive and 0.95 if negative

                //If we have registered a threshold for main display, it's value should be included
                //for the calculation
                if (thresholdLowerValueMain != null)
                {
                    // Thresholds are scaled like the data so they land on the same axis.
                    var thresValue = shouldConvertBaseData
                                     ? ((float)thresholdLowerValueMain) / 1000 : (float)thresholdLowerValueMain;
                    yAxisMain.Add(thresValue);
                }

                // The minimum is taken before the upper threshold is added, so it never lowers the
                // minimum.
                var yMinimum = yAxisMain.Min();
                // Padding moves the bound outward: 10 becomes 9.5, -10 becomes -10.5; zero stays
                // 0.
                displayedData.YAxisMinimum = Math.Round(yMinimum > 0 ? yMinimum * 0.95
                                    : yMinimum * 1.05, 2);

                if (thresholdUpperValueMain != null)
                {
                    var thresValue = shouldConvertBaseData
                                     ? ((float)thresholdUpperValueMain) / 1000 : (float)thresholdUpperValueMain;
                    yAxisMain.Add(thresValue);
                }

                // E.g. max 20 gives 21, max -20 gives -19; rounded to 2 decimals.
                var yMaximum = yAxisMain.Max();
                displayedData.YAxisMaximum = Math.Round(yMaximum > 0 ? yMaximum * 1.05
                                    : yMaximum * 0.95, 2);
            }

            return displayedData;
        }

        /// <summary>
        /// Decimal places depend on magnitude: 12.34 -&gt; 12.3, 123.4 -&gt; 123, 1234.567 -&gt;
        /// 1234.57, 12345.67 -&gt; 12345.7. Negative values always take the first branch.
        /// </summary>
        public static float GetPrecisionedData(float data)
        {
            if (data < 100)
            {
                return (float)Math.Round(data, 1);
            }
            else if (data >= 100 && data < 1000)
            {
                return (float)Math.Round(data, 0);
            }
            else if (data >= 1000 && data < 10000)
            {
                return (float)Math.Round(data, 2);
            }
            else if (data >= 10000 && data < 100000)
            {
                return (float)Math.Round(data, 1);
            }
            else
            {
                return (float)Math.Round(data, 0);
            }
        }

        
    }

}
