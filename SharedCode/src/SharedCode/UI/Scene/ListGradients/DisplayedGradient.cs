/*
 * Shows one gradient in the list: its name, the number of its sensors that are not deleted, the
 * time since its last edit, and its icons.
 */
using System.Linq;
using Core.DAL.DBModel;
using Core.Utility;
using Core.Utility.Services;
using SharedCode.UI.Models;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.ListGradients
{
    /// <summary>
    /// One gradient row: name, sensor count with the last edit, and the more-menu icon.
    /// </summary>
    public class DisplayedGradient : DisplayedListDBItemBase<Gradient>
    {
        private string _title;
        private string _subtitle;
        private ImageSource _leftImage;
        private ImageSource _rightImage;

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public string Subtitle
        {
            get => _subtitle;
            set => SetProperty(ref _subtitle, value);
        }

        public ImageSource LeftImage
        {
            get => _leftImage;
            set => SetProperty(ref _leftImage, value);
        }

        public ImageSource RightImage
        {
            get => _rightImage;
            set => SetProperty(ref _rightImage, value);
        }

        /// <summary>
        /// For example "3 sensors · Last updated 2 hours ago".
        /// </summary>
        public override void SetDisplayedValues()
        {
            Title = DBEntity.Name ?? "";
            // Deleted sensors are not counted, and a missing sensor list counts as 0.
            int sensorCount = DBEntity.GradientSensors?.Count(s => !s.IsDeleted) ?? 0;
            // The sensor count and the time since the last edit are joined with a middle dot.
            Subtitle = string.Format(StringService.GetLocalizedString("gradient_sensor_count"), sensorCount)
                + " · " + StringService.GetLocalizedString("all_lastupdated") + DateTimeTool.GetTimeDifferenceString(DBEntity.EditedAt);
            LeftImage = ResourceManager.GetIconOfThreshold();
            RightImage = ResourceManager.GetIconOf3dotMenu();
        }
    }
}
