using Core.DAL.DBModel;
using SharedCode.UI.Models;
using Xamarin.Forms;

namespace Core.Utility
{
    /// <summary>
    /// One project row of the project lists (own projects, client projects, project selection),
    /// filled from its Project by SetDisplayedValues. Each setter raises a change only when the
    /// value differs.
    /// </summary>
    public class DisplayedProject : DisplayedListDBItemBase<Project>
    {
        #region variables
        private string _title;
        private string _subtitle;
        private ImageSource _leftImage;
        private ImageSource _rightImage;
        private Aspect _aspectRatio;
        private bool _isVisible;
        private bool _isreadonly;
        private bool _isSelected;
        private string _company;
        #endregion

        #region ui elements - setters & getters
        public virtual string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public virtual string Subtitle
        {
            get => _subtitle;
            set => SetProperty(ref _subtitle, value);
        }

        public virtual ImageSource LeftImage
        {
            get => _leftImage;
            set => SetProperty(ref _leftImage, value);
        }

        public virtual ImageSource RightImage
        {
            get => _rightImage;
            set => SetProperty(ref _rightImage, value);
        }

        public virtual Aspect AspectRatio
        {
            get => _aspectRatio;
            set => SetProperty(ref _aspectRatio, value);
        }

        public virtual bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }

        public virtual bool Isreadonly
        {
            get => _isreadonly;
            set
            {
                SetProperty(ref _isreadonly, value);
                OnPropertyChanged(nameof(TitleTextColor));
            }
        }

        /// <summary>
        /// Gray for read-only projects, otherwise the theme title color.
        /// </summary>
        public Color TitleTextColor => Isreadonly ? Color.Gray : ThemeManager.Current.TitleColor;

        /// <summary>
        /// The client company the project belongs to, in the client projects list (grouped by it).
        /// </summary>
        public string Company
        {
            get => _company;
            set => SetProperty(ref _company, value);
        }

        /// <summary>
        /// Whether the row is picked in a selection list; the check icon follows it.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                SetProperty(ref _isSelected, value);
                OnPropertyChanged(nameof(SelectionImage));
            }
        }

        public ImageSource SelectionImage => IsSelected ? ResourceManager.GetIconOfChecked() : ResourceManager.GetIconOfUnchecked();
        #endregion

        #region IDisplayedListDBItem Interface implementation
        /// <summary>
        /// Derives every displayed value from the project; runs again whenever the project changes.
        /// </summary>
        public override void SetDisplayedValues()
        {
            Title = DBEntity.Name ?? "";
            Subtitle = DBEntity.LastUpdateString;
            // Only non-demo projects that are unread get the notification icon.
            LeftImage = !DBEntity.IsDemo && !DBEntity.IsRead ? ResourceManager.GetIconOfProjectNotify() : ResourceManager.GetIconOfProject();
            RightImage = ResourceManager.GetIconOf3dotMenu();
            Isreadonly = DBEntity.IsReadOnly;
            AspectRatio = Aspect.AspectFill;
            IsVisible = true;
        }
        #endregion
    }
}
