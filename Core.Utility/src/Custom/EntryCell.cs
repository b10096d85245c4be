/*
 * Adds a text Entry under the FormCell title and mirrors the cell's Text, Placeholder, MaxLength
 * and IsEnabled onto it, through bindings whose source is the cell itself. Text flows both ways:
 * typing updates the cell's Text. Because that property also defaults to TwoWay, a binding placed
 * on the cell carries the edit on to its own source.
 */
using Xamarin.Forms;

namespace Core.Utility.Custom
{
    /// <summary>
    /// Form row with a title and a text input. Text is bound two-way; MaxLength limits the input
    /// (0 means no limit).
    /// </summary>
    public class EntryCell : FormCell
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(EntryCell), default(string), BindingMode.TwoWay);

        public static readonly BindableProperty PlaceholderProperty =
            BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(EntryCell), default(string));

        public static readonly BindableProperty MaxLengthProperty =
            BindableProperty.Create(nameof(MaxLength), typeof(int), typeof(EntryCell), 0);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string Placeholder
        {
            get => (string)GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }

        public int MaxLength
        {
            get => (int)GetValue(MaxLengthProperty);
            set => SetValue(MaxLengthProperty, value);
        }

        public EntryCell()
        {
            var entry = new Entry();
            entry.SetBinding(Entry.TextProperty, new Binding(nameof(Text), BindingMode.TwoWay, source: this));
            entry.SetBinding(Entry.PlaceholderProperty, new Binding(nameof(Placeholder), source: this));
            // Disabling the cell also disables typing, because this binding reads the IsEnabled
            // the cell inherits.
            entry.SetBinding(VisualElement.IsEnabledProperty, new Binding(nameof(IsEnabled), source: this));
            entry.SetBinding(InputView.MaxLengthProperty, new Binding(nameof(MaxLength), source: this,
                converter: new MaxLengthConverter()));
            AddContent(entry);
        }

        /// <summary>
        /// Turns the MaxLength setting into the Entry's limit. Any value above zero passes through;
        /// zero or a negative number becomes int.MaxValue. So 20 caps input at 20 characters, while
        /// 0 leaves it unbounded.
        /// </summary>
        class MaxLengthConverter : IValueConverter
        {
            public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) =>
                value is int length && length > 0 ? length : int.MaxValue;

            public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) => throw new System.NotSupportedException();
        }
    }
}
