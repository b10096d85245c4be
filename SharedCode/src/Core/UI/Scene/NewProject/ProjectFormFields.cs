/*
 * Holds a project form's entries. Each setter stores its value, then raises OnPropertyChanged with
 * the property's own name.
 */
using Core.Utility.Custom;

namespace Core.UI.Scene.NewProject
{
    public class ProjectFormFields : ObservableObject
    {
        public string Name
        {
            get { return _name; }
            set
            {
                // The field is set before the notification, so handlers that read Name get the new
                // value.
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        public string LocationAddress
        {
            get { return _address; }
            set
            {
                _address = value;
                OnPropertyChanged("LocationAddress");
            }
        }

        public string LatLong
        {
            get { return _latLong; }
            set
            {
                _latLong = value;
                OnPropertyChanged("LatLong");
            }
        }

        /// <summary>
        /// Starts true through the field initializer below, so a new form is editable until
        /// something clears this.
        /// </summary>
        public bool IsEditable
        {
            get { return _isEditable; }
            set
            {
                _isEditable = value;
                OnPropertyChanged("IsEditable");
            }
        }

        /// <summary>
        /// When this or the project's PlacesID is set, ValuesEqualTo compares this instead of
        /// LocationAddress.
        /// </summary>
        public string PlacesID
        {
            get { return _placesid; }
            set
            {
                _placesid = value;
                OnPropertyChanged("PlacesID");
            }
        }

        private string _name;
        private string _latLong;
        private string _address;
        private string _placesid;
        private bool _isEditable = true;
    }
}
