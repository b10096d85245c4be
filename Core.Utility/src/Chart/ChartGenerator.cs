/*
 * Builds a Syncfusion SfChart from a chart view model in one static call, with a date-time
 * horizontal axis, a numeric vertical axis and up to three line series. Flags on the view model
 * decide which strip lines and extra series are added, while the runtime platform decides layout
 * options, label alignment, label splitting and grid-line width. A new chart is created on every
 * call and returned to the caller to place in a layout. DataPointsMain is always charted;
 * DataPointsSecondary may be drawn twice, once dashed on the main axis and once on its own opposed
 * axis.
 */
using System;

using Core.Utility.Services;

using Syncfusion.SfChart.XForms;

using Xamarin.Forms;

namespace Core.Utility.Chart {
    public static class ChartGenerator {

        /// <summary>
        /// Height and width go in as layout requests, so the containing layout can still size the
        /// chart differently.
        /// </summary>
        public static SfChart GenerateChart(double chartHeight, double chartWidth, ChartGraphViewModel chartGraphViewModel) {
            var sfChart = new SfChart();
            sfChart.HeightRequest = chartHeight;
            sfChart.WidthRequest = chartWidth;

            // X Axis
            var horizontalAxis = new DateTimeAxis { Name = "xAxis" };
            // Platforms other than Android and iOS match no case and keep the chart's default
            // layout options.
            switch (Device.RuntimePlatform) {
                case Device.Android:
                    sfChart.HorizontalOptions = LayoutOptions.StartAndExpand;
                    sfChart.VerticalOptions = LayoutOptions.Center;
                    break;
                case Device.iOS:
                    sfChart.HorizontalOptions = LayoutOptions.FillAndExpand;
                    sfChart.VerticalOptions = LayoutOptions.FillAndExpand;
                    break;
            }
            horizontalAxis.IntervalType = DateTimeIntervalType.Minutes;
            // Minor ticks and all grid lines are hidden on the time axis, so only the major labels
            // mark time.
            horizontalAxis.MinorTicksPerInterval = 0;
            horizontalAxis.MinorTickStyle.StrokeWidth = 0;
            horizontalAxis.ShowMinorGridLines = false;
            horizontalAxis.ShowMajorGridLines = false;
            horizontalAxis.Title.Text = StringService.GetLocalizedString("all_time");
            horizontalAxis.Title.TextColor = Color.Black;
            horizontalAxis.LabelStyle.LabelAlignment = Device.RuntimePlatform == Device.Android ? ChartAxisLabelAlignment.Center : ChartAxisLabelAlignment.Outer;
            // The format puts " / " between time and date so the LabelCreated handler below can
            // break each label into lines.
            horizontalAxis.LabelStyle.LabelFormat = "hh:mm tt / MMM dd";
            horizontalAxis.LabelCreated += (sender, e) => {
                // On iOS the split on '/' turns "09:30 AM / Jan 05" into "09:30 AM " and " Jan 05"
                // on two lines, keeping the spaces. On Android the split is on '-', and a label
                // with no dash comes back as one element, so Join returns it unchanged.
                var splitBy = Device.RuntimePlatform == Device.Android ? '-' : '/';
                var separatedDate = e.LabelContent.Split(splitBy);
                var text = String.Join("\n", separatedDate);
                e.LabelContent = text;
            };
            horizontalAxis.LabelStyle.TextColor = Color.Black;

            #region "Strip Line for calibration data actual time"
            // The single gray strip starts at VerticalStripLineStart and spans
            // VerticalStripLineWidth minutes. It replaces the axis strip-line collection and is
            // only added when the flag is set.
            if (chartGraphViewModel.IsVisibleVerticalStripLine) {
                var verticalStripLineCollection = new DateTimeStripLineCollection();
                var verticalStripLine = new DateTimeStripLine();
                verticalStripLine.Start = chartGraphViewModel.VerticalStripLineStart;
                verticalStripLine.WidthType = DateTimeComponent.Minute;
                verticalStripLine.Width = chartGraphViewModel.VerticalStripLineWidth;
                verticalStripLine.StrokeColor = Color.Gray;
                verticalStripLineCollection.Add(verticalStripLine);
                horizontalAxis.StripLines = verticalStripLineCollection;
            }
            #endregion

            sfChart.PrimaryAxis = horizontalAxis;

            // Y Axis
            var verticalAxis = new NumericalAxis { Name = "yAxis" };
            verticalAxis.Minimum = chartGraphViewModel.YAxisMinimum;
            verticalAxis.Maximum = chartGraphViewModel.YAxisMaximum;
            // Minimum and Maximum come straight from the view model rather than from the data, so
            // values outside that range fall off the plot area.
            verticalAxis.RangePadding = NumericalPadding.Additional;
            verticalAxis.Title.Text = chartGraphViewModel.YAxisTitleMain;
            verticalAxis.Title.TextColor = GTColor.getLannelorBaseColor();
            verticalAxis.MajorGridLineStyle.StrokeWidth = Device.RuntimePlatform == Device.Android ? 2 : 1;
            verticalAxis.LabelStyle.TextColor = Color.Black;
            verticalAxis.EdgeLabelsVisibilityMode = EdgeLabelsVisibilityMode.VisibleIfFits;

            // Despite its name, this collection holds horizontal threshold bands on the vertical
            // axis. Both bands share HorizontalStripLineWidthMain and ThresholdColor and differ
            // only in start and text; a start of 180 with width 20 shades 180 to 200.
            var verticalStripLines = new NumericalStripLineCollection();

            if (chartGraphViewModel.IsVisibleHorizontalStripLineUpperMain) {
                var horizontalUpperStripLine = new NumericalStripLine();
                horizontalUpperStripLine.Start = chartGraphViewModel.HorizontalStripLineUpperStartMain;
                horizontalUpperStripLine.Width = chartGraphViewModel.HorizontalStripLineWidthMain;
                horizontalUpperStripLine.StrokeWidth = 0.2f;
                horizontalUpperStripLine.Text = chartGraphViewModel.HorizontalStripLineUpperTextMain;
                horizontalUpperStripLine.FillColor = chartGraphViewModel.ThresholdColor;
                horizontalUpperStripLine.LabelStyle.VerticalAlignment = ChartLabelAlignment.End;
                verticalStripLines.Add(horizontalUpperStripLine);
            }

            if (chartGraphViewModel.IsVisibleHorizontalStripLineLowerMain) {
                var horizontalLowerStripLine = new NumericalStripLine();
                horizontalLowerStripLine.Start = chartGraphViewModel.HorizontalStripLineLowerStartMain;
                horizontalLowerStripLine.Width = chartGraphViewModel.HorizontalStripLineWidthMain;
                horizontalLowerStripLine.StrokeWidth = 0.2f;
                horizontalLowerStripLine.Text = chartGraphViewModel.HorizontalStripLineLowerTextMain;
                horizontalLowerStripLine.FillColor = chartGraphViewModel.ThresholdColor;
                horizontalLowerStripLine.LabelStyle.VerticalAlignment = ChartLabelAlignment.End;
                verticalStripLines.Add(horizontalLowerStripLine);
            }

            // The collection is assigned only when at least one band was added, so an empty
            // collection never replaces the axis default.
            if (chartGraphViewModel.IsVisibleHorizontalStripLineUpperMain || chartGraphViewModel.IsVisibleHorizontalStripLineLowerMain) {
                verticalAxis.StripLines = verticalStripLines;
            }

            sfChart.SecondaryAxis = verticalAxis;

            // Series Main
            var lineSeries = new LineSeries() {
                ItemsSource = chartGraphViewModel.DataPointsMain,
                XBindingPath = "XValue",
                YBindingPath = "YValue",
            };

            // Series Secondary
            FastLineSeries fastLineSeriesSecondary = null;
            // DataPointsSecondary must not be null here, or reading Count throws a
            // NullReferenceException; an empty list just skips the dashed series.
            if (chartGraphViewModel.DataPointsSecondary.Count > 0) {
                // Uses the main series color, so the dash pattern of 5 on and 6 off is what tells
                // it apart from the main line.
                fastLineSeriesSecondary = new FastLineSeries {
                    ItemsSource = chartGraphViewModel.DataPointsSecondary,
                    XBindingPath = "XValue",
                    YBindingPath = "YValue",
                    Color = chartGraphViewModel.MainSeriesColor,
                    StrokeDashArray = new double[] { 5, 6 }
                };
            }

            lineSeries.Color = chartGraphViewModel.MainSeriesColor;
            lineSeries.StrokeWidth = 1;
            // Series are added in order: main line, then the dashed secondary, then the
            // temperature series below.
            sfChart.Series.Add(lineSeries);
            if (fastLineSeriesSecondary != null) {
                sfChart.Series.Add(fastLineSeriesSecondary);
            }

            #region "Secondary data set on temperature"
            // Needs both flags, and runs even when DataPointsSecondary is empty. When the list has
            // points, the same data then appears twice: dashed on the main axis and solid on this
            // axis.
            if (chartGraphViewModel.IsVisibleDataPointsSecondary && chartGraphViewModel.IsEvraVel) {
                var secondaryDataSeriesOnTemperature = new LineSeries() {
                    ItemsSource = chartGraphViewModel.DataPointsSecondary,
                    XBindingPath = "XValue",
                    YBindingPath = "YValue",
                };

                // OpposedPosition puts this axis on the side opposite the main vertical axis, with
                // its own range, title and color.
                var secondaryYAxisForTemperature = new NumericalAxis { OpposedPosition = true };
                secondaryYAxisForTemperature.Minimum = chartGraphViewModel.SecondaryYAxisMinimum;
                secondaryYAxisForTemperature.Maximum = chartGraphViewModel.SecondaryYAxisMaximum;
                secondaryYAxisForTemperature.Title.Text = chartGraphViewModel.SecondaryYAxisTitle;
                secondaryYAxisForTemperature.Title.TextColor = chartGraphViewModel.SecondaryYAxisColor;
                secondaryYAxisForTemperature.MajorGridLineStyle.StrokeWidth = Device.RuntimePlatform == Device.Android ? 2 : 1;
                secondaryYAxisForTemperature.LabelStyle.TextColor = chartGraphViewModel.SecondaryYAxisColor;

                // Binding YAxis here ties only this series to the temperature axis; its X values
                // still use the shared date-time PrimaryAxis.
                secondaryDataSeriesOnTemperature.YAxis = secondaryYAxisForTemperature;
                secondaryDataSeriesOnTemperature.Color = chartGraphViewModel.SecondarySeriesColor;
                secondaryDataSeriesOnTemperature.StrokeWidth = 1;
                sfChart.Series.Add(secondaryDataSeriesOnTemperature);
            }
            #endregion

            return sfChart;
        }
    }
}
