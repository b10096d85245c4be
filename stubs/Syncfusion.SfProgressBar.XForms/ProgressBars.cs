// Stand-in for the Syncfusion SfProgressBar controls: a circular bar that shows its Content in the
// middle, and a linear bar drawn with a Forms ProgressBar. Progress runs from Minimum to Maximum.
using Xamarin.Forms;

namespace Syncfusion.XForms.ProgressBar
{
    /// <summary>
    /// Only the linear bar draws anything, through a Forms ProgressBar set to Fraction.
    /// AnimationDuration, IsIndeterminate and the easing are never read, so the stub jumps to each
    /// value and shows no indeterminate motion, unlike the control.
    /// </summary>
    public enum EasingEffects { Linear, SinIn, SinOut, SinInOut, CubicIn, CubicOut, CubicInOut, BounceIn, BounceOut }

    public abstract class ProgressBarBase : ContentView
    {
        public static readonly BindableProperty ProgressProperty = BindableProperty.Create(nameof(Progress), typeof(double), typeof(ProgressBarBase), 0d, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((ProgressBarBase)b).OnProgressChanged());
        public static readonly BindableProperty MinimumProperty = BindableProperty.Create(nameof(Minimum), typeof(double), typeof(ProgressBarBase), 0d,
            propertyChanged: (b, o, n) => ((ProgressBarBase)b).OnProgressChanged());
        public static readonly BindableProperty MaximumProperty = BindableProperty.Create(nameof(Maximum), typeof(double), typeof(ProgressBarBase), 100d,
            propertyChanged: (b, o, n) => ((ProgressBarBase)b).OnProgressChanged());
        public static readonly BindableProperty ProgressColorProperty = BindableProperty.Create(nameof(ProgressColor), typeof(Color), typeof(ProgressBarBase), Color.Default);
        public static readonly BindableProperty AnimationDurationProperty = BindableProperty.Create(nameof(AnimationDuration), typeof(double), typeof(ProgressBarBase), 1500d);
        public static readonly BindableProperty IsIndeterminateProperty = BindableProperty.Create(nameof(IsIndeterminate), typeof(bool), typeof(ProgressBarBase), false);
        public static readonly BindableProperty IndeterminateEasingEffectProperty = BindableProperty.Create(nameof(IndeterminateEasingEffect), typeof(EasingEffects), typeof(ProgressBarBase), EasingEffects.Linear);

        public double Progress { get => (double)GetValue(ProgressProperty); set => SetValue(ProgressProperty, value); }
        public double Minimum { get => (double)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }
        public double Maximum { get => (double)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }
        public Color ProgressColor { get => (Color)GetValue(ProgressColorProperty); set => SetValue(ProgressColorProperty, value); }
        /// <summary>Milliseconds a change of Progress is animated over.</summary>
        public double AnimationDuration { get => (double)GetValue(AnimationDurationProperty); set => SetValue(AnimationDurationProperty, value); }
        public bool IsIndeterminate { get => (bool)GetValue(IsIndeterminateProperty); set => SetValue(IsIndeterminateProperty, value); }
        public EasingEffects IndeterminateEasingEffect { get => (EasingEffects)GetValue(IndeterminateEasingEffectProperty); set => SetValue(IndeterminateEasingEffectProperty, value); }

        /// <summary>Progress as a share of the range, 0 to 1.</summary>
        public double Fraction => Maximum > Minimum ? System.Math.Max(0, System.Math.Min(1, (Progress - Minimum) / (Maximum - Minimum))) : 0;

        protected virtual void OnProgressChanged()
        {
        }
    }

    /// <summary>
    /// This bar draws no ring, unlike the control; it shows only whatever Content is placed in it.
    /// </summary>
    public class SfCircularProgressBar : ProgressBarBase
    {
    }

    public class SfLinearProgressBar : ProgressBarBase
    {
        readonly Xamarin.Forms.ProgressBar bar = new Xamarin.Forms.ProgressBar();

        public SfLinearProgressBar()
        {
            bar.SetBinding(Xamarin.Forms.ProgressBar.ProgressColorProperty, new Binding(nameof(ProgressColor), source: this));
            Content = bar;
        }

        protected override void OnProgressChanged() => bar.Progress = Fraction;
    }
}
