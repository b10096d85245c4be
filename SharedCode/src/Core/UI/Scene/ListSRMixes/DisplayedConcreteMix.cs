/*
 * Holds the bindable state of one row of the concrete mixes list. SetDisplayedValues copies the
 * entity's name, last-update text and icons into properties the view binds to. The interactor sets
 * IsSelected just before calling it, so the check mark follows the chosen mix. Changing IsSelected
 * on its own also swaps the check icon.
 */
using Core.DAL.DBModel;
using Core.Utility;
using SharedCode.UI.Models;
using Xamarin.Forms;

namespace Core.UI.Scene.ListSRMixes
{
    /// <summary>
    /// One row of a mixes list: name, last update, mix icon, menu icon, and the check mark of the
    /// mix picked for a sensor.
    /// </summary>
    public class DisplayedConcreteMix : DisplayedListDBItemBase<ConcreteMix>
    {
        private string _title;
        private FormattedString _subtitle;
        private ImageSource _leftImage;
        private ImageSource _rightImage;
        private ImageSource _selectedImage;
        private bool _isSelected;

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        public FormattedString Subtitle
        {
            get { return _subtitle; }
            set { SetProperty(ref _subtitle, value); }
        }

        public ImageSource LeftImage
        {
            get { return _leftImage; }
            set { SetProperty(ref _leftImage, value); }
        }

        public ImageSource RightImage
        {
            get { return _rightImage; }
            set { SetProperty(ref _rightImage, value); }
        }

        public ImageSource SelectedImage
        {
            get { return _selectedImage; }
            set { SetProperty(ref _selectedImage, value); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // SetProperty reports whether the value changed, and the check icon is swapped
                // only then. Unselecting sets the icon to null, so no mark shows.
                if (SetProperty(ref _isSelected, value))
                {
                    SelectedImage = value ? ResourceManager.GetIconOfChecked() : null;
                }
            }
        }

        /// <summary>
        /// Self-curing mixes have no calibration, which their icon shows.
        /// </summary>
        public override void SetDisplayedValues()
        {
            if (DBEntity == null)
            {
                return;
            }
            Title = DBEntity.Name ?? "";
            Subtitle = DBEntity.LastUpdateString;
            // The flag passed is true for every method type except None.
            LeftImage = ResourceManager.GetIconOfMix(DBEntity.MethodType != MethodType.None);
            RightImage = ResourceManager.GetIconOf3dotMenu();
            // The icon is recomputed from IsSelected here because the setter only touches it on a
            // change. This way a row re-displayed with an unchanged selection still gets the right
            // icon.
            SelectedImage = IsSelected ? ResourceManager.GetIconOfChecked() : null;
        }
    }
}
