/*
 * Turns a chart point into the label text for its Y value by finding the point with the same
 * XValue in the collection passed in at construction. It returns "-" when the value is null, when
 * no point matches, or when the matching point has no Y value.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using Core.Utility.Chart;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.DisplayGradientGraph.Templates
{
    public class YValueConverter : IValueConverter
    {
        /// <summary>
        /// The reference is kept, not copied, so points added to the collection later are found by
        /// later conversions.
        /// </summary>
        private ObservableCollection<ChartDataModel> dataCollection;
        public YValueConverter(ObservableCollection<ChartDataModel> dataCollection)
        {
            this.dataCollection = dataCollection;
        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string result = "-";

            if (value != null)
            {
                ChartDataModel data = value as ChartDataModel;

                // The whole collection is scanned without stopping, so when several points share
                // an XValue, the last one's label wins.
                foreach(ChartDataModel item in dataCollection)
                {
                    if(data?.XValue == item.XValue)
                    {
                        // One decimal via "F1" in the current culture, e.g. 12.345 becomes "12.3".
                        // Shows "-" if YValue has no value.
                        result = item.YValue.HasValue ? ((float)item.YValue.Value).ToString("F1") : "-";
                    }
                }

                return result;
            }

            return result;
        }
        /// <summary>
        /// Returns the value unchanged; no text is parsed back into a point.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
