using Syncfusion.SfChart.XForms;

namespace SharedCode.UI.Scene.DisplayGradientGraph.Templates
{
    /// <summary>
    /// The two line series of one SR3 sensor on the gradient chart: its cable probe and its body
    /// probe. Both ItemsSource values are List&lt;ChartDataModel&gt;, which the tooltip relies on.
    /// </summary>
    public class LineSeriesCollection
    {
        public LineSeries CableLineSeries { get; set; }

        public LineSeries BodyLineSeries { get; set; }
    }
}
