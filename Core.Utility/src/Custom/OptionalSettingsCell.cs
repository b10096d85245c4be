/*
 * A form row that shows the localized "all_optional_setting" title and forwards a bindable
 * background color to its Row.
 */
using Xamarin.Forms;

namespace Core.Utility.Custom
{
    /// <summary>
    /// The "Optional settings" row of a form; tapping it (Tapped) opens the optional fields.
    /// </summary>
    public class OptionalSettingsCell : FormCell
    {
        /// <summary>
        /// The callback copies each changed color to Row.BackgroundColor; while the value stays
        /// Color.Default it never runs, so Row keeps its own background.
        /// </summary>
        public static readonly BindableProperty BackgroundColorProperty =
            BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(OptionalSettingsCell), Color.Default,
                propertyChanged: (bindable, oldValue, newValue) => ((OptionalSettingsCell)bindable).Row.BackgroundColor = (Color)newValue);

        public Color BackgroundColor
        {
            get => (Color)GetValue(BackgroundColorProperty);
            set => SetValue(BackgroundColorProperty, value);
        }

        public OptionalSettingsCell()
        {
            Title = StringService.GetLocalizedString("all_optional_setting");
        }
    }
}
