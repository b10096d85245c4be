/*
 * Holds the bindable values of the section form, its name, comment and edit flag, each raising
 * change notification through SetProperty.
 */
using Core.Utility.Custom;

namespace Core.UI.Scene.NewSection
{
    /// <summary>
    /// Values of the section form.
    /// </summary>
    public class SectionFormFields : ObservableObject
    {
        private string _name;
        private string _comment;
        /// <summary>
        /// New forms start editable.
        /// </summary>
        private bool _isEditable = true;

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        public string Comment
        {
            get { return _comment; }
            set { SetProperty(ref _comment, value); }
        }

        public bool IsEditable
        {
            get { return _isEditable; }
            set { SetProperty(ref _isEditable, value); }
        }
    }
}
