// Stand-in for the Syncfusion SfChart control: the enums its callers and XAML name.
namespace Syncfusion.SfChart.XForms
{
    public enum ChartAxisLabelAlignment { Start, Center, End, Outer }

    public enum ChartLabelAlignment { Start, Center, End }

    public enum DateTimeComponent { Year, Month, Day, Hour, Minute, Second, Millisecond }

    public enum DateTimeIntervalType { Auto, Years, Months, Days, Hours, Minutes, Seconds, Milliseconds }

    public enum DateTimeRangePadding { Auto, None, Round, Additional }

    public enum NumericalPadding { Auto, None, Round, Additional, Normal }

    public enum EdgeLabelsVisibilityMode { Default, AlwaysVisible, Visible, VisibleIfFits }

    public enum ChartLegendOverflowMode { Scroll, Wrap }

    public enum ChartLegendIcon { Rectangle, Circle, SeriesType, None }

    public enum TrackballLabelDisplayMode { FloatAllPoints, GroupAllPoints, NearestPoint }
}
