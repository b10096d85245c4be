/*
 * Holds the bindable state of one section row of a project. SetDisplayedValues fills its texts
 * from the section, its project and its sensors. The interactor reruns it on each reload and
 * heartbeat, so the counts, average and update time stay current.
 */
using System.Globalization;
using System.Linq;
using Core.DAL.DBModel;
using Core.Utility;
using SharedCode.UI.Models;

namespace Core.UI.Scene.ListSections
{
    /// <summary>
    /// One row of the sections list: name, unread mark, sensor count, average of the latest
    /// temperatures and the time of the last data update.
    /// </summary>
    public class DisplayedSection : DisplayedListDBItemBase<Section>
    {
        private string _title;
        private bool _isShowNotificationIcon;
        private string _averageSensors;
        private string _taggedSensors;
        private string _dataUpdatedAt;
        private Xamarin.Forms.ImageSource _rightImage;
        private bool _isVisible = true;

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        public bool IsShowNotificationIcon
        {
            get { return _isShowNotificationIcon; }
            set { SetProperty(ref _isShowNotificationIcon, value); }
        }

        public string AverageSensors
        {
            get { return _averageSensors; }
            set { SetProperty(ref _averageSensors, value); }
        }

        public string TaggedSensors
        {
            get { return _taggedSensors; }
            set { SetProperty(ref _taggedSensors, value); }
        }

        public string DataUpdatedAt
        {
            get { return _dataUpdatedAt; }
            set { SetProperty(ref _dataUpdatedAt, value); }
        }

        public Xamarin.Forms.ImageSource RightImage
        {
            get { return _rightImage; }
            set { SetProperty(ref _rightImage, value); }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set { SetProperty(ref _isVisible, value); }
        }

        /// <summary>
        /// The average uses each sensor's latest temperature (sensors without data are left out),
        /// converted to Fahrenheit when that unit is chosen; "--" when no sensor has data.
        /// </summary>
        public override void SetDisplayedValues()
        {
            if (DBEntity == null)
            {
                return;
            }
            Title = DBEntity.Name ?? "";
            // The unread mark shows for unread sections unless the project is a demo. A section
            // without a project counts as not being a demo.
            IsShowNotificationIcon = !DBEntity.IsRead && DBEntity.Project?.IsDemo != true;
            RightImage = ResourceManager.GetIconOf3dotMenu();
            // Rows of archived projects are hidden; a section without a project stays visible.
            IsVisible = DBEntity.Project == null || !DBEntity.Project.IsArchived;
            DataUpdatedAt = DBEntity.LastUpdateString;

            // Deleted sensors are left out of both the count and the average. A null sensor list
            // counts as zero.
            var sensors = DBEntity.Sensors?.Where(sensor => !sensor.IsDeleted).ToList();
            int count = sensors?.Count ?? 0;
            TaggedSensors = string.Format(StringService.GetLocalizedString("sections_sensor_count"), count);

            // DefaultIfEmpty supplies NaN, so Average never runs on an empty sequence, which would
            // throw. For example, latest readings of 20 and 23 give 21.5, shown as "21.5°".
            // Sensors without readings change neither the sum nor the divisor.
            var average = sensors?
                .Where(sensor => sensor.TemperaturesData != null && sensor.TemperaturesData.Count > 0)
                .Select(sensor => (double)sensor.TemperaturesData.Last())
                .DefaultIfEmpty(double.NaN)
                .Average() ?? double.NaN;
            if (double.IsNaN(average))
            {
                AverageSensors = string.Format(StringService.GetLocalizedString("sections_average_temperature"), "--");
            }
            else
            {
                if (AppSettingValues.GetUnit() == UnitType.Fahrenheit)
                {
                    // If the conversion yields null, the Celsius average is kept.
                    average = Equation.ConvertCelsiusToFahrenheit(average) ?? average;
                }
                // Invariant culture keeps a dot as the decimal sign in every language, and the
                // format shows one decimal place.
                AverageSensors = string.Format(StringService.GetLocalizedString("sections_average_temperature"),
                    average.ToString("0.0", CultureInfo.InvariantCulture) + "°");
            }
        }
    }
}
