using System;
using System.Globalization;
using Xamarin.Forms;

namespace Core.UI.Utility
{
    /// <summary>
    /// Selected options are drawn opaque, the others faded (true → 1, false → 0.4).
    /// </summary>
    public class BoolToOpacityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b && b ? 1.0 : 0.4;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is double opacity && opacity >= 1.0;
        }
    }
}
