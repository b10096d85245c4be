/*
 * Turns one stored threshold into the values a list row binds to. SetDisplayedValues reads
 * DBEntity once and fills Title, Subtitle and the three icons through their properties, so each
 * change notifies the bound row. IsSelected can later swap the check mark on its own without
 * rebuilding the rest. The subtitle is a chain of coloured spans, and a unit follows a value only
 * when that value's text is not "n/a".
 */
using Core.DAL.DBModel;
using Core.Utility;
using Core.Utility.Services;
using SharedCode.UI.Models;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.ListThresholds
{
    /// <summary>
    /// One threshold row: name, a coloured limits subtitle, the more-menu icon and, in selection
    /// mode, a check mark.
    /// </summary>
    public class DisplayedThreshold : DisplayedListDBItemBase<ParameterThreshold>
    {
        /// <summary>
        /// Every backing field is written through SetProperty in its property, so the row refreshes
        /// whenever a value changes.
        /// </summary>
        private string _title;
        private FormattedString _subtitle;
        private ImageSource _leftImage;
        private ImageSource _rightImage;
        private ImageSource _selectedImage;
        private bool _isSelected;

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public FormattedString Subtitle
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

        public ImageSource SelectedImage
        {
            get => _selectedImage;
            set => SetProperty(ref _selectedImage, value);
        }

        /// <summary>
        /// Swaps the check mark between checked and unchecked.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // SetProperty runs first so _isSelected already holds the new value when the icon
                // is chosen; the icon is assigned again even when the value did not change.
                SetProperty(ref _isSelected, value);
                SelectedImage = _isSelected ? ResourceManager.GetIconOfChecked() : ResourceManager.GetIconOfUnchecked();
            }
        }

        /// <summary>
        /// Subtitle such as "25.5 - 30.5 °C    40 MPa": lower limit in blue, upper in red, then
        /// strength (Standard and Classic apps) or humidity in gray.
        /// </summary>
        public override void SetDisplayedValues()
        {
            // A null name shows as an empty title, not as null.
            Title = DBEntity.Name ?? "";

            var subtitle = new FormattedString();
            subtitle.Spans.Add(new Span { Text = DBEntity.LocalTempLimitLowerString, ForegroundColor = Color.FromHex("#2196F3") });
            subtitle.Spans.Add(new Span { Text = " - ", ForegroundColor = Color.Black });
            subtitle.Spans.Add(new Span { Text = DBEntity.LocalTempLimitUpperString, ForegroundColor = Color.Red });
            // A limit whose text is "n/a" gets no temperature unit, so the row reads "n/a" instead
            // of "n/a °C". Only the upper limit's text is checked, because the unit is placed
            // right after it.
            if (!"n/a".Equals(DBEntity.LocalTempLimitUpperString))
            {
                subtitle.Spans.Add(new Span { Text = AppSettingValues.GetUnit() == UnitType.Metric ? " " + StringService.GetLocalizedString("all_c_uppercase") : " " + StringService.GetLocalizedString("all_f_uppercase"), ForegroundColor = Color.Gray });
            }

            // The app type decides what fills the gray tail: the strength limit for Standard and
            // Classic, the lower humidity limit for every other app type.
            bool showsStrength = GlobalValues.App == AppType.Standard || GlobalValues.App == AppType.Classic;
            string secondValue = showsStrength ? DBEntity.LocalStrengthLimitString : DBEntity.HumidityLimitLowerString;
            // Four spaces separate the temperature range from the second value. This span is added
            // even when the value is "n/a"; only its unit is left out then.
            subtitle.Spans.Add(new Span { Text = "    " + secondValue, ForegroundColor = Color.Gray });
            if (!"n/a".Equals(secondValue))
            {
                string unit = showsStrength
                    ? (AppSettingValues.GetUnit() == UnitType.Metric ? " " + StringService.GetLocalizedString("all_mpa_uppercase") : " " + StringService.GetLocalizedString("all_psi_uppercase"))
                    : " %";
                subtitle.Spans.Add(new Span { Text = unit, ForegroundColor = Color.Gray });
            }
            Subtitle = subtitle;

            LeftImage = ResourceManager.GetIconOfThreshold();
            RightImage = ResourceManager.GetIconOf3dotMenu();
            // This repeats the IsSelected setter's choice, so the check icon is filled in even
            // when IsSelected was never assigned.
            SelectedImage = IsSelected ? ResourceManager.GetIconOfChecked() : ResourceManager.GetIconOfUnchecked();
        }
    }
}
