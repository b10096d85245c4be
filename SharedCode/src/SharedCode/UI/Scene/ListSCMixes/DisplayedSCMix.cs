using Core.DAL.DBModel;
using Core.Utility;
using SharedCode.UI.Models;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.ListSCMixes
{
    /// <summary>
    /// One mix row of the plant-grouped list: name, last update and, when picking, a check mark.
    /// </summary>
    public class DisplayedSCMix : DisplayedListDBItemBase<ConcreteMix>
    {
        private string _title;
        private FormattedString _subtitle;
        private ImageSource _leftImage;
        private ImageSource _selectedImage;
        private bool _isSelectable;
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

        public ImageSource SelectedImage
        {
            get => _selectedImage;
            set => SetProperty(ref _selectedImage, value);
        }

        /// <summary>
        /// The check mark shows only when the list was opened to pick a mix.
        /// </summary>
        public bool IsSelectable
        {
            get => _isSelectable;
            set => SetProperty(ref _isSelectable, value);
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                SetProperty(ref _isSelected, value);
                SelectedImage = _isSelected ? ResourceManager.GetIconOfChecked() : ResourceManager.GetIconOfUnchecked();
            }
        }

        /// <summary>
        /// Mixes with a maturity method (TTF or EA) get the calibrated mix icon, the others the plain one.
        /// </summary>
        public override void SetDisplayedValues()
        {
            Title = DBEntity.Name ?? "";
            Subtitle = DBEntity.LastUpdateString;
            LeftImage = ResourceManager.GetIconOfMix(DBEntity.MethodType != MethodType.None);
            SelectedImage = IsSelected ? ResourceManager.GetIconOfChecked() : ResourceManager.GetIconOfUnchecked();
        }
    }
}
