// Stand-in for the Syncfusion SfChart control: the legend and its items (one per series shown on it).
using System;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public class ChartLegend : ChartElement
    {
        public static readonly BindableProperty ItemMarginProperty = Property<ChartLegend, Thickness>(nameof(ItemMargin));
        public static readonly BindableProperty ItemTemplateProperty = Property<ChartLegend, DataTemplate>(nameof(ItemTemplate));
        public static readonly BindableProperty OverflowModeProperty = Property<ChartLegend, ChartLegendOverflowMode>(nameof(OverflowMode));
        /// <summary>
        /// This value is only stored and nothing here hides a series when its legend item is
        /// tapped. Syncfusion's legend does that when this is true.
        /// </summary>
        public static readonly BindableProperty ToggleSeriesVisibilityProperty = Property<ChartLegend, bool>(nameof(ToggleSeriesVisibility));
        public static readonly BindableProperty IsVisibleProperty = Property<ChartLegend, bool>(nameof(IsVisible), true);

        public Thickness ItemMargin { get => (Thickness)GetValue(ItemMarginProperty); set => SetValue(ItemMarginProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public ChartLegendOverflowMode OverflowMode { get => (ChartLegendOverflowMode)GetValue(OverflowModeProperty); set => SetValue(OverflowModeProperty, value); }
        public bool ToggleSeriesVisibility { get => (bool)GetValue(ToggleSeriesVisibilityProperty); set => SetValue(ToggleSeriesVisibilityProperty, value); }
        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
    }

    /// <summary>A legend entry; the legend's ItemTemplate binds to it (Label, IconColor).</summary>
    public class ChartLegendItem : BindableObject
    {
        public static readonly BindableProperty LabelProperty = BindableProperty.Create(nameof(Label), typeof(string), typeof(ChartLegendItem));
        public static readonly BindableProperty IconColorProperty = BindableProperty.Create(nameof(IconColor), typeof(Color), typeof(ChartLegendItem), Color.Default);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(ChartLegendItem), true);

        public ChartLegendItem(ChartSeries series)
        {
            Series = series;
            Label = series.Label;
            IconColor = series.Color;
            IsEnabled = series.IsVisible;
        }

        public ChartSeries Series { get; }
        public string Label { get => (string)GetValue(LabelProperty); set => SetValue(LabelProperty, value); }
        public Color IconColor { get => (Color)GetValue(IconColorProperty); set => SetValue(IconColorProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
    }

    public class ChartLegendItemClickedEventArgs : EventArgs
    {
        public ChartLegendItem LegendItem { get; internal set; }
    }
}
