// Stand-in for the Syncfusion SfChart control: tooltip, trackball and zoom/pan behaviours.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public abstract class ChartBehavior : ChartElement
    {
        /// <summary>The chart the behaviour was added to.</summary>
        public SfChart Chart { get; internal set; }
    }

    public class ChartBehaviorCollection : ObservableCollection<ChartBehavior>
    {
    }

    /// <summary>
    /// This behaviour only holds its settings and no tooltip is ever shown. In Syncfusion, adding
    /// it to the chart's behaviours styles the tooltips shown for series with EnableTooltip set.
    /// </summary>
    public class ChartTooltipBehavior : ChartBehavior
    {
        public static readonly BindableProperty BackgroundColorProperty = Property<ChartTooltipBehavior, Color>(nameof(BackgroundColor), Color.Default);
        public static readonly BindableProperty BorderColorProperty = Property<ChartTooltipBehavior, Color>(nameof(BorderColor), Color.Default);
        public static readonly BindableProperty BorderWidthProperty = Property<ChartTooltipBehavior, double>(nameof(BorderWidth));
        public static readonly BindableProperty DurationProperty = Property<ChartTooltipBehavior, int>(nameof(Duration), 2);
        public static readonly BindableProperty FontProperty = Property<ChartTooltipBehavior, Font>(nameof(Font), Font.Default);
        public static readonly BindableProperty MarginProperty = Property<ChartTooltipBehavior, Thickness>(nameof(Margin));
        public static readonly BindableProperty TextColorProperty = Property<ChartTooltipBehavior, Color>(nameof(TextColor), Color.Default);

        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public double BorderWidth { get => (double)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
        /// <summary>Seconds the tooltip stays up.</summary>
        public int Duration { get => (int)GetValue(DurationProperty); set => SetValue(DurationProperty, value); }
        public Font Font { get => (Font)GetValue(FontProperty); set => SetValue(FontProperty, value); }
        public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
    }

    public class ChartTrackballBehavior : ChartBehavior
    {
        public static readonly BindableProperty LabelDisplayModeProperty = Property<ChartTrackballBehavior, TrackballLabelDisplayMode>(nameof(LabelDisplayMode));
        public static readonly BindableProperty ShowLabelProperty = Property<ChartTrackballBehavior, bool>(nameof(ShowLabel), true);
        public static readonly BindableProperty ShowLineProperty = Property<ChartTrackballBehavior, bool>(nameof(ShowLine), true);
        public static readonly BindableProperty LineStyleProperty = Property<ChartTrackballBehavior, ChartLineStyle>(nameof(LineStyle), changed: (b, o, n) => ((ChartElement)b).Adopt((BindableObject)n));
        public static readonly BindableProperty LabelStyleProperty = Property<ChartTrackballBehavior, ChartTrackballLabelStyle>(nameof(LabelStyle), changed: (b, o, n) => ((ChartElement)b).Adopt((BindableObject)n));
        public static readonly BindableProperty MarkerStyleProperty = Property<ChartTrackballBehavior, ChartTrackballMarkerStyle>(nameof(MarkerStyle), changed: (b, o, n) => ((ChartElement)b).Adopt((BindableObject)n));

        public TrackballLabelDisplayMode LabelDisplayMode { get => (TrackballLabelDisplayMode)GetValue(LabelDisplayModeProperty); set => SetValue(LabelDisplayModeProperty, value); }
        public bool ShowLabel { get => (bool)GetValue(ShowLabelProperty); set => SetValue(ShowLabelProperty, value); }
        public bool ShowLine { get => (bool)GetValue(ShowLineProperty); set => SetValue(ShowLineProperty, value); }
        public ChartLineStyle LineStyle { get => (ChartLineStyle)GetValue(LineStyleProperty); set => SetValue(LineStyleProperty, value); }
        public ChartTrackballLabelStyle LabelStyle { get => (ChartTrackballLabelStyle)GetValue(LabelStyleProperty); set => SetValue(LabelStyleProperty, value); }
        public ChartTrackballMarkerStyle MarkerStyle { get => (ChartTrackballMarkerStyle)GetValue(MarkerStyleProperty); set => SetValue(MarkerStyleProperty, value); }

        protected override IEnumerable<BindableObject> ChartChildren => new BindableObject[] { LineStyle, LabelStyle, MarkerStyle };
    }

    public class ChartZoomPanBehavior : ChartBehavior
    {
        public static readonly BindableProperty EnableSelectionZoomingProperty = Property<ChartZoomPanBehavior, bool>(nameof(EnableSelectionZooming));
        /// <summary>
        /// This value is only stored and nothing limits ZoomFactor by it. Syncfusion's zoom and pan
        /// stop zooming in at this level.
        /// </summary>
        public static readonly BindableProperty MaximumZoomLevelProperty = Property<ChartZoomPanBehavior, double>(nameof(MaximumZoomLevel), double.NaN);

        public bool EnableSelectionZooming { get => (bool)GetValue(EnableSelectionZoomingProperty); set => SetValue(EnableSelectionZoomingProperty, value); }
        public double MaximumZoomLevel { get => (double)GetValue(MaximumZoomLevelProperty); set => SetValue(MaximumZoomLevelProperty, value); }

        /// <summary>Shows every axis's whole range again.</summary>
        public void Reset()
        {
            if (Chart == null)
                return;
            foreach (var axis in Chart.Axes)
            {
                axis.ZoomFactor = 1;
                axis.ZoomPosition = 0;
            }
        }
    }
}
