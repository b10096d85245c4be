// Stand-in for the Syncfusion SfRangeSlider control: one Forms Slider for Value, or two for
// RangeStart and RangeEnd when ShowRange. A change made on an inner slider is one whole drag:
// the value snaps to StepFrequency, then ValueChanging and DragCompleted are raised.
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Syncfusion.SfRangeSlider.XForms
{
    /// <summary>
    /// The slider is built from Forms Sliders. Unlike the control, which raises ValueChanging
    /// repeatedly while the thumb moves, this stub raises it once for each value that reaches an
    /// inner slider. Sync copies the bound values down to the inner sliders with syncing set, so
    /// those copies are not taken for drags.
    /// </summary>
    public enum Orientation { Horizontal, Vertical }

    public enum TickPlacement { None, BottomRight, TopLeft, Inline, Outside }

    public enum ToolTipPlacement { None, BottomRight, TopLeft }

    public class ValueEventArgs : EventArgs
    {
        public SfRangeSlider RangeSlider { get; internal set; }
        public double Value { get; internal set; }
    }

    public class DragThumbEventArgs : EventArgs
    {
    }

    public class SfRangeSlider : ContentView
    {
        public static readonly BindableProperty MinimumProperty = Create(nameof(Minimum), typeof(double), 0d, BindingMode.OneWay);
        public static readonly BindableProperty MaximumProperty = Create(nameof(Maximum), typeof(double), 100d, BindingMode.OneWay);
        public static readonly BindableProperty ValueProperty = Create(nameof(Value), typeof(double), 0d, BindingMode.TwoWay);
        public static readonly BindableProperty RangeStartProperty = Create(nameof(RangeStart), typeof(double), 0d, BindingMode.TwoWay);
        public static readonly BindableProperty RangeEndProperty = Create(nameof(RangeEnd), typeof(double), 100d, BindingMode.TwoWay);
        public static readonly BindableProperty ShowRangeProperty = Create(nameof(ShowRange), typeof(bool), false, BindingMode.OneWay);
        public static readonly BindableProperty StepFrequencyProperty = Create(nameof(StepFrequency), typeof(double), 0d, BindingMode.OneWay);
        /// <summary>
        /// ShowValueLabel, Orientation, TickPlacement and ToolTipPlacement are only stored. The
        /// inner sliders are always horizontal with no ticks, tooltip or value labels, whereas the
        /// control lays itself out by these properties.
        /// </summary>
        public static readonly BindableProperty ShowValueLabelProperty = Create(nameof(ShowValueLabel), typeof(bool), true, BindingMode.OneWay);
        public static readonly BindableProperty OrientationProperty = Create(nameof(Orientation), typeof(Orientation), Orientation.Horizontal, BindingMode.OneWay);
        public static readonly BindableProperty TickPlacementProperty = Create(nameof(TickPlacement), typeof(TickPlacement), TickPlacement.BottomRight, BindingMode.OneWay);
        public static readonly BindableProperty ToolTipPlacementProperty = Create(nameof(ToolTipPlacement), typeof(ToolTipPlacement), ToolTipPlacement.None, BindingMode.OneWay);
        public static readonly BindableProperty KnobColorProperty = Create(nameof(KnobColor), typeof(Color), Color.Default, BindingMode.OneWay);
        public static readonly BindableProperty TrackColorProperty = Create(nameof(TrackColor), typeof(Color), Color.Default, BindingMode.OneWay);
        public static readonly BindableProperty TrackSelectionColorProperty = Create(nameof(TrackSelectionColor), typeof(Color), Color.Default, BindingMode.OneWay);

        static BindableProperty Create(string name, Type type, object defaultValue, BindingMode mode) =>
            BindableProperty.Create(name, type, typeof(SfRangeSlider), defaultValue, mode, propertyChanged: (b, o, n) => ((SfRangeSlider)b).Sync());

        readonly Slider single = new Slider();
        readonly Slider start = new Slider();
        readonly Slider end = new Slider();
        bool syncing;

        public SfRangeSlider()
        {
            single.ValueChanged += (s, e) => Dragged(Value, v => Value = v, single);
            start.ValueChanged += (s, e) => Dragged(RangeStart, v => RangeStart = Math.Min(v, RangeEnd), start);
            end.ValueChanged += (s, e) => Dragged(RangeEnd, v => RangeEnd = Math.Max(v, RangeStart), end);
            Content = new StackLayout { Spacing = 0, Children = { single, start, end } };
            Sync();
        }

        public double Minimum { get => (double)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }
        public double Maximum { get => (double)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }
        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public double RangeStart { get => (double)GetValue(RangeStartProperty); set => SetValue(RangeStartProperty, value); }
        public double RangeEnd { get => (double)GetValue(RangeEndProperty); set => SetValue(RangeEndProperty, value); }
        public bool ShowRange { get => (bool)GetValue(ShowRangeProperty); set => SetValue(ShowRangeProperty, value); }
        public double StepFrequency { get => (double)GetValue(StepFrequencyProperty); set => SetValue(StepFrequencyProperty, value); }
        public bool ShowValueLabel { get => (bool)GetValue(ShowValueLabelProperty); set => SetValue(ShowValueLabelProperty, value); }
        public Orientation Orientation { get => (Orientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public TickPlacement TickPlacement { get => (TickPlacement)GetValue(TickPlacementProperty); set => SetValue(TickPlacementProperty, value); }
        public ToolTipPlacement ToolTipPlacement { get => (ToolTipPlacement)GetValue(ToolTipPlacementProperty); set => SetValue(ToolTipPlacementProperty, value); }
        public Color KnobColor { get => (Color)GetValue(KnobColorProperty); set => SetValue(KnobColorProperty, value); }
        public Color TrackColor { get => (Color)GetValue(TrackColorProperty); set => SetValue(TrackColorProperty, value); }
        public Color TrackSelectionColor { get => (Color)GetValue(TrackSelectionColorProperty); set => SetValue(TrackSelectionColorProperty, value); }

        public event EventHandler<ValueEventArgs> ValueChanging;
        public event EventHandler<DragThumbEventArgs> DragCompleted;

        void Dragged(double current, Action<double> set, Slider slider)
        {
            if (syncing)
                return;
            var value = slider.Value;
            if (StepFrequency > 0)
                value = Minimum + Math.Round((value - Minimum) / StepFrequency) * StepFrequency;
            value = Math.Max(Minimum, Math.Min(Maximum, value));
            // The inner slider reports the snapped value again once it is shown; that is no drag.
            if (value == current)
                return;
            set(value);
            ValueChanging?.Invoke(this, new ValueEventArgs { RangeSlider = this, Value = slider == end ? RangeEnd : slider == start ? RangeStart : Value });
            DragCompleted?.Invoke(this, new DragThumbEventArgs());
        }

        /// <summary>Shows the current range and values on the inner sliders.</summary>
        void Sync()
        {
            if (single == null)
                return;
            syncing = true;
            var max = Maximum > Minimum ? Maximum : Minimum + 1;
            foreach (var slider in new[] { single, start, end })
            {
                if (max > slider.Minimum) { slider.Maximum = max; slider.Minimum = Minimum; }
                else { slider.Minimum = Minimum; slider.Maximum = max; }
                slider.ThumbColor = KnobColor;
                slider.MinimumTrackColor = TrackSelectionColor;
                slider.MaximumTrackColor = TrackColor;
            }
            single.Value = Value;
            start.Value = RangeStart;
            end.Value = RangeEnd;
            single.IsVisible = !ShowRange;
            start.IsVisible = end.IsVisible = ShowRange;
            syncing = false;
        }
    }
}
