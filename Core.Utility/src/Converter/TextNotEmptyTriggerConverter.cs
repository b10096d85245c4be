using System;
using System.Globalization;
using Xamarin.Forms;

namespace Core.Utility.Converter
{
    /// <summary>
    /// For triggers on a text length: a length above zero gives true, anything else false.
    /// </summary>
    public class TextNotEmptyTriggerConverter : IValueConverter
    {
        public static TextNotEmptyTriggerConverter Instance = new TextNotEmptyTriggerConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is int length && length > 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
