// Stand-in for the Syncfusion SfChart control: strip lines (bands drawn across the plot area).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public abstract class ChartStripLine : ChartElement
    {
        public static readonly BindableProperty WidthProperty = Property<ChartStripLine, double>(nameof(Width));
        public static readonly BindableProperty TextProperty = Property<ChartStripLine, string>(nameof(Text));
        public static readonly BindableProperty FillColorProperty = Property<ChartStripLine, Color>(nameof(FillColor), Color.Transparent);
        public static readonly BindableProperty StrokeColorProperty = Property<ChartStripLine, Color>(nameof(StrokeColor), Color.Transparent);
        public static readonly BindableProperty StrokeWidthProperty = Property<ChartStripLine, double>(nameof(StrokeWidth), 1d);
        public static readonly BindableProperty IsVisibleProperty = Property<ChartStripLine, bool>(nameof(IsVisible), true);
        public static readonly BindableProperty LabelStyleProperty = BindableProperty.Create(nameof(LabelStyle), typeof(ChartStripLineLabelStyle), typeof(ChartStripLine),
            defaultValueCreator: b => new ChartStripLineLabelStyle(), propertyChanged: (b, o, n) => ((ChartElement)b).Adopt((BindableObject)n));

        public double Width { get => (double)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color FillColor { get => (Color)GetValue(FillColorProperty); set => SetValue(FillColorProperty, value); }
        public Color StrokeColor { get => (Color)GetValue(StrokeColorProperty); set => SetValue(StrokeColorProperty, value); }
        public double StrokeWidth { get => (double)GetValue(StrokeWidthProperty); set => SetValue(StrokeWidthProperty, value); }
        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public ChartStripLineLabelStyle LabelStyle { get => (ChartStripLineLabelStyle)GetValue(LabelStyleProperty); set => SetValue(LabelStyleProperty, value); }

        protected override IEnumerable<BindableObject> ChartChildren => new BindableObject[] { LabelStyle };

        /// <summary>The band's extent in axis values (start, end).</summary>
        internal abstract (double Start, double End) Range { get; }
    }

    public class NumericalStripLine : ChartStripLine
    {
        public static readonly BindableProperty StartProperty = Property<NumericalStripLine, double>(nameof(Start));

        public double Start { get => (double)GetValue(StartProperty); set => SetValue(StartProperty, value); }

        internal override (double Start, double End) Range => (Start, Start + Width);
    }

    public class DateTimeStripLine : ChartStripLine
    {
        public static readonly BindableProperty StartProperty = Property<DateTimeStripLine, DateTime>(nameof(Start));
        public static readonly BindableProperty WidthTypeProperty = Property<DateTimeStripLine, DateTimeComponent>(nameof(WidthType), DateTimeComponent.Day);

        public DateTime Start { get => (DateTime)GetValue(StartProperty); set => SetValue(StartProperty, value); }
        public DateTimeComponent WidthType { get => (DateTimeComponent)GetValue(WidthTypeProperty); set => SetValue(WidthTypeProperty, value); }

        /// <summary>Width counts units of WidthType from Start.</summary>
        internal DateTime End
        {
            get
            {
                switch (WidthType)
                {
                    case DateTimeComponent.Year: return Start.AddYears((int)Width);
                    case DateTimeComponent.Month: return Start.AddMonths((int)Width);
                    case DateTimeComponent.Day: return Start.AddDays(Width);
                    case DateTimeComponent.Hour: return Start.AddHours(Width);
                    case DateTimeComponent.Minute: return Start.AddMinutes(Width);
                    case DateTimeComponent.Second: return Start.AddSeconds(Width);
                    default: return Start.AddMilliseconds(Width);
                }
            }
        }

        internal override (double Start, double End) Range => (Start.ToOADate(), End.ToOADate());
    }

    public class NumericalStripLineCollection : ObservableCollection<NumericalStripLine>
    {
    }

    public class DateTimeStripLineCollection : ObservableCollection<DateTimeStripLine>
    {
    }
}
