/*
 * Holds the bindable state of a change-password form: the current password, the new password and
 * its confirmation, plus error flags and text that other code sets after checking them. Each
 * setter stores the value and then calls the inherited OnPropertyChanged, so bound views can
 * refresh. No property validates or compares anything itself.
 */
using Core.Utility.Custom;

namespace SharedCode.UI.Scene.ChangePassword
{
    public class ChangePasswordFormFields : ObservableObject
    {
        /// <summary>
        /// Strings start null until a setter runs, so bound views see null rather than an empty
        /// string.
        /// </summary>
        private string _currentPassword;
        private string _currentPasswordErrorText;
        /// <summary>
        /// Error flags start false, so a fresh form shows no errors.
        /// </summary>
        private bool _isCurrentPasswordError = false;
        private string _password;
        private bool _isPasswordLengthError = false;
        private bool _isPasswordMatchError = false;
        private string _confirmedPassword;

        public string CurrentPassword
        {
            get => _currentPassword;
            set
            {
                _currentPassword = value;
                // Raised on every assignment, even when the new value equals the old one.
                OnPropertyChanged();
            }
        }
        public string CurrentPasswordErrorText
        {
            get => _currentPasswordErrorText;
            set
            {
                _currentPasswordErrorText = value;
                OnPropertyChanged();
            }
        }
        public bool IsCurrentPasswordError
        {
            get => _isCurrentPasswordError;
            set
            {
                _isCurrentPasswordError = value;
                OnPropertyChanged();
            }
        }
        public string Password
        {
            get => _password;
            set
            {
                _password = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Changing Password or ConfirmedPassword does not clear or recompute this flag.
        /// </summary>
        public bool IsPasswordLengthError
        {
            get => _isPasswordLengthError;
            set
            {
                _isPasswordLengthError = value;
                OnPropertyChanged();
            }
        }

        public bool IsPasswordMatchError
        {
            get => _isPasswordMatchError;
            set
            {
                _isPasswordMatchError = value;
                OnPropertyChanged();
            }
        }
        public string ConfirmedPassword
        {
            get => _confirmedPassword;
            set
            {
                _confirmedPassword = value;
                OnPropertyChanged();
            }
        }
    }
}
