// Stand-in for the Syncfusion SfChart control: label, title, line and tick styles.
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public class ChartLabelStyle : ChartElement
    {
        public static readonly BindableProperty TextColorProperty = Property<ChartLabelStyle, Color>(nameof(TextColor), Color.Default);
        public static readonly BindableProperty FontProperty = Property<ChartLabelStyle, Font>(nameof(Font), Font.Default);
        public static readonly BindableProperty FontSizeProperty = Property<ChartLabelStyle, double>(nameof(FontSize), -1d);
        public static readonly BindableProperty FontAttributesProperty = Property<ChartLabelStyle, FontAttributes>(nameof(FontAttributes), FontAttributes.None);
        public static readonly BindableProperty BackgroundColorProperty = Property<ChartLabelStyle, Color>(nameof(BackgroundColor), Color.Transparent);

        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public Font Font { get => (Font)GetValue(FontProperty); set => SetValue(FontProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }

        /// <summary>The size the text is drawn at: FontSize when set, else the Font's size, else 12.</summary>
        internal double EffectiveFontSize => FontSize > 0 ? FontSize : Font.FontSize > 0 ? Font.FontSize : 12;
    }

    public class ChartAxisLabelStyle : ChartLabelStyle
    {
        public static readonly BindableProperty LabelFormatProperty = Property<ChartAxisLabelStyle, string>(nameof(LabelFormat));
        public static readonly BindableProperty LabelAlignmentProperty = Property<ChartAxisLabelStyle, ChartAxisLabelAlignment>(nameof(LabelAlignment), ChartAxisLabelAlignment.Center);

        public string LabelFormat { get => (string)GetValue(LabelFormatProperty); set => SetValue(LabelFormatProperty, value); }
        public ChartAxisLabelAlignment LabelAlignment { get => (ChartAxisLabelAlignment)GetValue(LabelAlignmentProperty); set => SetValue(LabelAlignmentProperty, value); }
    }

    public class ChartAxisTitle : ChartLabelStyle
    {
        public static readonly BindableProperty TextProperty = Property<ChartAxisTitle, string>(nameof(Text));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
    }

    public class ChartStripLineLabelStyle : ChartLabelStyle
    {
        public static readonly BindableProperty HorizontalAlignmentProperty = Property<ChartStripLineLabelStyle, ChartLabelAlignment>(nameof(HorizontalAlignment), ChartLabelAlignment.Center);
        public static readonly BindableProperty VerticalAlignmentProperty = Property<ChartStripLineLabelStyle, ChartLabelAlignment>(nameof(VerticalAlignment), ChartLabelAlignment.Center);
        public static readonly BindableProperty AngleProperty = Property<ChartStripLineLabelStyle, double>(nameof(Angle));

        public ChartLabelAlignment HorizontalAlignment { get => (ChartLabelAlignment)GetValue(HorizontalAlignmentProperty); set => SetValue(HorizontalAlignmentProperty, value); }
        public ChartLabelAlignment VerticalAlignment { get => (ChartLabelAlignment)GetValue(VerticalAlignmentProperty); set => SetValue(VerticalAlignmentProperty, value); }
        public double Angle { get => (double)GetValue(AngleProperty); set => SetValue(AngleProperty, value); }
    }

    public class ChartTrackballLabelStyle : ChartLabelStyle
    {
        public static readonly BindableProperty BorderThicknessProperty = Property<ChartTrackballLabelStyle, double>(nameof(BorderThickness));

        public double BorderThickness { get => (double)GetValue(BorderThicknessProperty); set => SetValue(BorderThicknessProperty, value); }
    }

    public class ChartLineStyle : ChartElement
    {
        public static readonly BindableProperty StrokeColorProperty = Property<ChartLineStyle, Color>(nameof(StrokeColor), Color.LightGray);
        public static readonly BindableProperty StrokeWidthProperty = Property<ChartLineStyle, double>(nameof(StrokeWidth), 1d);

        public Color StrokeColor { get => (Color)GetValue(StrokeColorProperty); set => SetValue(StrokeColorProperty, value); }
        public double StrokeWidth { get => (double)GetValue(StrokeWidthProperty); set => SetValue(StrokeWidthProperty, value); }
    }

    public class ChartAxisTickStyle : ChartLineStyle
    {
    }

    public class ChartTrackballMarkerStyle : ChartElement
    {
        public static readonly BindableProperty BorderWidthProperty = Property<ChartTrackballMarkerStyle, double>(nameof(BorderWidth), 1d);
        public static readonly BindableProperty ShowMarkerProperty = Property<ChartTrackballMarkerStyle, bool>(nameof(ShowMarker), true);

        public double BorderWidth { get => (double)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
        public bool ShowMarker { get => (bool)GetValue(ShowMarkerProperty); set => SetValue(ShowMarkerProperty, value); }
    }
}
