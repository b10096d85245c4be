using System;
using System.Globalization;
using Xamarin.Forms;

namespace Core.UI.Utility
{
    /// <summary>
    /// true ↔ false, e.g. to show the empty-list hint while the list is hidden.
    /// </summary>
    public class InverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }
    }
}
