/*
 * Converter shows a chart point's original Y value rather than the value it is plotted with. It
 * finds the point in the shared collection whose X value equals the bound point's. It passes every
 * other value through unchanged.
 */
using Core.Utility.Chart;
using Core.Utility.Services;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.ViewSensorData.Templates
{
    public class Converter : IValueConverter
    {
        ObservableCollection<ChartDataModel> dataCollection;
        public Converter(ObservableCollection<ChartDataModel> dataCollection)
        {
            this.dataCollection = dataCollection;
        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ChartDataModel model = value as ChartDataModel;
            // Every entry is checked, so if several share the X value the last one's
            // OriginalYValue wins. A null or non-ChartDataModel input never matches and is
            // returned as is.
            foreach (var data in this.dataCollection)
            {
                if (model?.XValue == data.XValue)
                {
                    value = data.OriginalYValue;
                }
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
