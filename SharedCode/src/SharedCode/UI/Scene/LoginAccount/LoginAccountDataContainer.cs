/*
 * Form and view-state objects the login screen binds to, each of which raises property change
 * notifications when a setter runs. RecoverAccountPasswordForm holds the e-mail input and its
 * error state, LoginAccountForm holds credentials and error state for each field plus an overall
 * error, and LoginAccountField holds which panel is shown and how the logo and colours look.
 * Related values are packed into value tuples, and setters update the tuple elements in place. The
 * presenter creates one of each, and the interactor writes error text and flags into the login
 * form.
 */
using Core.Utility.Custom;

namespace SharedCode.UI.Scene.LoginAccount
{
    public class RecoverAccountPasswordForm : ObservableObject
    {
        /// <summary>
        /// Email, its error text and its error flag, in that order; everything starts empty and
        /// without an error.
        /// </summary>
        private (string, string, bool) _emailProperties = ("", "", false);
        public string Email { get => _emailProperties.Item1; set { _emailProperties.Item1 = value; OnPropertyChanged(); } }
        public string EmailErrorText { get => _emailProperties.Item2; set { _emailProperties.Item2 = value; OnPropertyChanged(); } }
        public bool EmailHasError { get => _emailProperties.Item3; set { _emailProperties.Item3 = value; OnPropertyChanged(); } }
        /// <summary>
        /// Error state for the whole recovery request rather than for the e-mail field.
        /// </summary>
        private (string, bool) _errorProperties = ("", false);
        public string ErrorText { get => _errorProperties.Item1; set { _errorProperties.Item1 = value; OnPropertyChanged(); } }
        public bool HasError { get => _errorProperties.Item2; set { _errorProperties.Item2 = value; OnPropertyChanged(); } }
    }

    public class LoginAccountForm : ObservableObject
    {
        /// <summary>
        /// UserName and Password are plain auto-properties, so changing them raises no change
        /// notification.
        /// </summary>
        public string UserName { get; set; }
        private (string, bool) _userNameProperties = ("", false);
        public string UserNameErrorText { get => _userNameProperties.Item1; set { _userNameProperties.Item1 = value; OnPropertyChanged(); } }
        public bool UserNameHasError { get => _userNameProperties.Item2; set { _userNameProperties.Item2 = value; OnPropertyChanged(); } }

        public string Password { get; set; }
        private (string, bool) _passwordProperties = ("", false);
        public string PasswordErrorText { get => _passwordProperties.Item1; set { _passwordProperties.Item1 = value; OnPropertyChanged(); } }
        public bool PasswordHasError { get => _passwordProperties.Item2; set { _passwordProperties.Item2 = value; OnPropertyChanged(); } }

        /// <summary>
        /// Reads an element of _errorProperties, which is declared just below; field order does not
        /// matter in C#.
        /// </summary>
        public string LoginErrorText { get => _errorProperties.Item1; set { _errorProperties.Item1 = value; OnPropertyChanged(); } }
        private (string, bool) _errorProperties = ("", false);
        public bool LoginHasError { get => _errorProperties.Item2; set { _errorProperties.Item2 = value; OnPropertyChanged(); } }
    }

    public partial class LoginAccountField : ObservableObject
    {
        /// <summary>
        /// The login and recover panels start as login shown and recover hidden, and the toggle
        /// command keeps them opposite.
        /// </summary>
        private bool _isLoginViewVisible = true;
        public bool IsLoginViewVisible { get => _isLoginViewVisible; set { _isLoginViewVisible = value; OnPropertyChanged(); } }
        private bool _isRecoverViewVisible = false;
        public bool IsRecoverViewVisible { get => _isRecoverViewVisible; set { _isRecoverViewVisible = value; OnPropertyChanged(); } }
        private Xamarin.Forms.ImageSource _loginLogoImage;
        public Xamarin.Forms.ImageSource LoginLogoImage { get => _loginLogoImage; set { _loginLogoImage = value; OnPropertyChanged(); } }
        /// <summary>
        /// Set once by the presenter, depending on whether a splash-screen logo exists.
        /// </summary>
        public Xamarin.Forms.Color LoginBackgroundColor { get => _loginBackgroundColor; set { _loginBackgroundColor = value; OnPropertyChanged(); } }
        public Xamarin.Forms.Color LoginTextColor { get => _loginTextColor; set { _loginTextColor = value; OnPropertyChanged(); } }
    }

}
