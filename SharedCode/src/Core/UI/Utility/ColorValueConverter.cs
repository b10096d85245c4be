using System;
using System.Globalization;
using Xamarin.Forms;

namespace Core.UI.Utility
{
    /// <summary>
    /// A colour given as a Color or as a hex text ("#FF0000"); anything else gives the default
    /// colour.
    /// </summary>
    public class ColorValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Color color)
            {
                return color;
            }
            if (value is string text && !string.IsNullOrWhiteSpace(text))
            {
                return Color.FromHex(text.Trim());
            }
            return Color.Default;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Color color ? color.ToHex() : null;
        }
    }
}
