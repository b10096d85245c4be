/*
 * XValueConverter turns a chart point into a label giving the time between pouring and that
 * point's X value, such as "1 day 2 hours". Convert looks up the matching point in the shared
 * collection and subtracts the pouring time. It then picks localized singular or plural day and
 * hour words. Minutes are dropped, and a span with no whole hours and no days shows as "--".
 */
using Core.Utility.Chart;
using Core.Utility.Services;
using Core.Utility;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.ViewSensorData.Templates
{
    public class XValueConverter : IValueConverter
    {
        /// <summary>
        /// The same collection the chart plots. Points are matched by XValue, not by reference.
        /// </summary>
        ObservableCollection<ChartDataModel> dataCollection;
        /// <summary>
        /// Fixed start time that every elapsed span is measured from.
        /// </summary>
        DateTime pouringTime;
        public XValueConverter(ObservableCollection<ChartDataModel> dataCollection, DateTime pouringTime)
        {
            this.dataCollection = dataCollection;
            this.pouringTime = pouringTime;
        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ChartDataModel model = value as ChartDataModel;
            // Stays zero when nothing matches, for example when the input is not a ChartDataModel,
            // so the result is then "--".
            TimeSpan estimatedTime = new TimeSpan();
            foreach (var data in this.dataCollection)
            {
                // With duplicate X values, the last matching point decides the span.
                if (model?.XValue == data.XValue)
                {
                    estimatedTime = data.XValue - pouringTime;                    
                }
            }
            // Zero or negative days, so only hours are shown; negative or zero hours give "--".
            // For example, 45 minutes gives "--".
            if (estimatedTime.Days <= 0)
            {
                if(estimatedTime.Hours == 1)
                {
                    return $"{estimatedTime.Hours} {StringService.GetLocalizedString("all_hour")}";
                }
                else if(estimatedTime.Hours > 1)
                {
                    return $"{estimatedTime.Hours} {StringService.GetLocalizedString("all_hours")}"; 
                }
                else if (estimatedTime.Hours <= 0)
                {
                    return $"--";
                }
            }
            else if (estimatedTime.Days > 0 && estimatedTime.Days == 1)
            {
                if (estimatedTime.Hours == 1)
                {
                    return $"{estimatedTime.Days} {StringService.GetLocalizedString("all_day")} {estimatedTime.Hours} {StringService.GetLocalizedString("all_hour")}";
                }
                else if (estimatedTime.Hours > 1)
                {
                    return $"{estimatedTime.Days} {StringService.GetLocalizedString("all_day")} {estimatedTime.Hours} {StringService.GetLocalizedString("all_hours")}";
                }
                else if (estimatedTime.Hours <= 0)
                {
                    return $"{estimatedTime.Days} {StringService.GetLocalizedString("all_day")}";
                }
            }
            else if (estimatedTime.Days > 1)
            {
                if (estimatedTime.Hours == 1)
                {
                    return $"{estimatedTime.Days} {StringService.GetLocalizedString("all_days")} {estimatedTime.Hours} {StringService.GetLocalizedString("all_hour")}";
                }
                else if (estimatedTime.Hours > 1)
                {
                    return $"{estimatedTime.Days} {StringService.GetLocalizedString("all_days")} {estimatedTime.Hours} {StringService.GetLocalizedString("all_hours")}";
                }
                else if (estimatedTime.Hours <= 0)
                {
                    return $"{estimatedTime.Days} {StringService.GetLocalizedString("all_days")}";
                }
            }
            return $"{estimatedTime.Days} {StringService.GetLocalizedString("all_days")} {estimatedTime.Hours} {StringService.GetLocalizedString("all_hours")}";
        }
        /// <summary>
        /// Labels are display only, so ConvertBack returns the value unchanged.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
