using Core.Utility.Custom;

namespace SharedCode.UI.Scene.EditProfile
{
    /// <summary>
    /// Bindable state of the profile form. Every change raises PropertyChanged, which the
    /// interactor watches to enable the bottom button.
    /// </summary>
    public class EditProfileFormFields : ObservableObject
    {
        private string _firstName;
        private string _lastName;
        private string _email;

        public string FirstName
        {
            get => _firstName;
            set => SetProperty(ref _firstName, value);
        }

        public string LastName
        {
            get => _lastName;
            set => SetProperty(ref _lastName, value);
        }

        /// <summary>
        /// Only used when the screen requests project access; a plain edit never sends it.
        /// </summary>
        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }
    }
}
