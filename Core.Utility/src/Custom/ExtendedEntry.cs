using Xamarin.Forms;

namespace Core.Utility.Custom
{
    /// <summary>
    /// Entry whose numeric keyboard can be limited: without IsDecimalVisible only whole numbers can
    /// be typed, without IsNegativeSignVisible no minus sign. Both are allowed by default; the
    /// platform renderer applies them.
    /// </summary>
    public class ExtendedEntry : Entry
    {
        public static readonly BindableProperty IsDecimalVisibleProperty =
            BindableProperty.Create(nameof(IsDecimalVisible), typeof(bool), typeof(ExtendedEntry), true);

        public static readonly BindableProperty IsNegativeSignVisibleProperty =
            BindableProperty.Create(nameof(IsNegativeSignVisible), typeof(bool), typeof(ExtendedEntry), true);

        public bool IsDecimalVisible
        {
            get => (bool)GetValue(IsDecimalVisibleProperty);
            set => SetValue(IsDecimalVisibleProperty, value);
        }

        public bool IsNegativeSignVisible
        {
            get => (bool)GetValue(IsNegativeSignVisibleProperty);
            set => SetValue(IsNegativeSignVisibleProperty, value);
        }
    }
}
