using System.ComponentModel;
using Core.DAL.DBModel;
using Core.Utility.Custom;
using Xamarin.Forms;

namespace Core.UI.Models
{
    /// <summary>
    /// Bindable list row that wraps one stored entity. Setting DBEntity fills the displayed values
    /// through SetValues, and any later change of the entity fills them again and raises a
    /// "DBEntity" change, so hosts can react to edits made through the row.
    /// </summary>
    public class ImpEntityCellBase<T> : ObservableObject where T : class, IEntity
    {
        #region variables
        private T _dbEntity;
        private string _title;
        private FormattedString _subtitle;
        private ImageSource _leftImage;
        private ImageSource _rightImage;
        private Aspect _aspectRatio = Aspect.AspectFit;
        private bool _isVisible = true;
        private FontAttributes _attributes = FontAttributes.Bold;
        private bool _isSubTitleAvailable = true;
        #endregion

        #region entity
        public virtual T DBEntity
        {
            get { return _dbEntity; }
            set
            {
                if (_dbEntity != null)
                {
                    _dbEntity.PropertyChanged -= DBEntity_PropertyChanged;
                }
                _dbEntity = value;
                if (_dbEntity != null)
                {
                    _dbEntity.PropertyChanged += DBEntity_PropertyChanged;
                    SetValues();
                }
                OnPropertyChanged(nameof(DBEntity));
            }
        }

        private void DBEntity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SetValues();
            OnPropertyChanged(nameof(DBEntity));
        }

        /// <summary>
        /// Fills the displayed values from DBEntity. The base sets the title from the entity name;
        /// derived rows add their subtitle and images.
        /// </summary>
        public virtual void SetValues()
        {
            Title = DBEntity?.Name ?? "";
        }
        #endregion

        #region ui elements - setters & getters
        public virtual string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        public virtual FormattedString Subtitle
        {
            get { return _subtitle; }
            set
            {
                _subtitle = value;
                OnPropertyChanged(nameof(Subtitle));
            }
        }

        public virtual ImageSource LeftImage
        {
            get { return _leftImage; }
            set
            {
                _leftImage = value;
                OnPropertyChanged(nameof(LeftImage));
            }
        }

        public virtual ImageSource RightImage
        {
            get { return _rightImage; }
            set
            {
                _rightImage = value;
                OnPropertyChanged(nameof(RightImage));
            }
        }

        public virtual Aspect AspectRatio
        {
            get { return _aspectRatio; }
            set { SetProperty(ref _aspectRatio, value); }
        }

        public virtual bool IsVisible
        {
            get { return _isVisible; }
            set { SetProperty(ref _isVisible, value); }
        }

        /// <summary>
        /// Font attributes of the title; bold unless a row turns it off.
        /// </summary>
        public FontAttributes Attributes
        {
            get { return _attributes; }
            set { SetProperty(ref _attributes, value); }
        }

        public bool IsSubTitleAvailable
        {
            get { return _isSubTitleAvailable; }
            set { SetProperty(ref _isSubTitleAvailable, value); }
        }
        #endregion
    }
}
