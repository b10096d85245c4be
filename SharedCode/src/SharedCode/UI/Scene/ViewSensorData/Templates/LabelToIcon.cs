using System;
using System.Globalization;
using Core.Utility;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.ViewSensorData.Templates
{
    /// <summary>
    /// Turns a series name of the temperature graph into the line sample shown in its legend:
    /// the cable series is drawn solid, any other (the body series) dashed.
    /// </summary>
    public class LabelToIcon : IValueConverter
    {
        /// <summary>
        /// Glyph of one line segment in the app's icon font.
        /// </summary>
        private const string LineGlyph = "\uE0B8";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;

            bool isCable = value.ToString() == StringService.GetLocalizedString("temperature_type_cable");
            return isCable ? LineGlyph + LineGlyph : LineGlyph + " " + LineGlyph + " " + LineGlyph;
        }

        /// <summary>
        /// One-way only.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
