/*
 * Holds the sign-up pages' bindable state, with every setter going through SetProperty. The class
 * has no logic of its own, so the code that fills it decides which errors show and what they say.
 * Each input field has a pair of members: a flag that shows the field's error and the text of that
 * error. The logo image and its size start with defaults and can be replaced like any other value.
 */
using Core.Utility.Custom;
using Xamarin.Forms;

namespace Core.UI.Scene.RegisterAccount
{
    /// <summary>
    /// State of the sign-up pages: the error shown under each field, whether the new-user fields
    /// are shown, and the address the confirmation e-mail went to.
    /// </summary>
    public class RegisterAccountFields : ObservableObject
    {
        /// <summary>
        /// Each flag is set independently of its text, so clearing a flag leaves the old text in
        /// place until it is overwritten.
        /// </summary>
        private bool _isEmailError;
        private string _emailErrorText;
        private bool _isCompanyError;
        private string _companyErrorText;
        private bool _isCountryError;
        private string _countryErrorText;
        private bool _isUsernameError;
        private string _usernameErrorText;
        private bool _isPasswordError;
        private string _passwordErrorText;
        private bool _isConfirmPasswordError;
        private string _confirmPasswordErrorText;
        /// <summary>
        /// Starts true, so the new-user fields show until something hides them.
        /// </summary>
        private bool _isNewUserFieldsVisible = true;
        private string _verifyEmail;
        /// <summary>
        /// The default logo is loaded from a file and shown 200 wide by 80 high until these values
        /// are replaced.
        /// </summary>
        private ImageSource _imageCompanyLogo = ImageSource.FromFile("login_logo.png");
        private double _imageCompanyLogoHeight = 80;
        private double _imageCompanyLogoWidth = 200;

        /// <summary>
        /// Flag and text are stored separately so a page can hide an error without losing its
        /// wording.
        /// </summary>
        public bool IsEmailError { get => _isEmailError; set => SetProperty(ref _isEmailError, value); }
        public string EmailErrorText { get => _emailErrorText; set => SetProperty(ref _emailErrorText, value); }
        public bool IsCompanyError { get => _isCompanyError; set => SetProperty(ref _isCompanyError, value); }
        public string CompanyErrorText { get => _companyErrorText; set => SetProperty(ref _companyErrorText, value); }
        public bool IsCountryError { get => _isCountryError; set => SetProperty(ref _isCountryError, value); }
        public string CountryErrorText { get => _countryErrorText; set => SetProperty(ref _countryErrorText, value); }
        public bool IsUsernameError { get => _isUsernameError; set => SetProperty(ref _isUsernameError, value); }
        public string UsernameErrorText { get => _usernameErrorText; set => SetProperty(ref _usernameErrorText, value); }
        public bool IsPasswordError { get => _isPasswordError; set => SetProperty(ref _isPasswordError, value); }
        public string PasswordErrorText { get => _passwordErrorText; set => SetProperty(ref _passwordErrorText, value); }
        public bool IsConfirmPasswordError { get => _isConfirmPasswordError; set => SetProperty(ref _isConfirmPasswordError, value); }
        public string ConfirmPasswordErrorText { get => _confirmPasswordErrorText; set => SetProperty(ref _confirmPasswordErrorText, value); }

        /// <summary>
        /// Name, username and password confirmation are asked only of people who have no account
        /// yet.
        /// </summary>
        public bool IsNewUserFieldsVisible { get => _isNewUserFieldsVisible; set => SetProperty(ref _isNewUserFieldsVisible, value); }

        public string VerifyEmail { get => _verifyEmail; set => SetProperty(ref _verifyEmail, value); }
        /// <summary>
        /// Replacing the image doesn't change the size; height and width must be set on their own.
        /// </summary>
        public ImageSource ImageCompanyLogo { get => _imageCompanyLogo; set => SetProperty(ref _imageCompanyLogo, value); }
        public double ImageCompanyLogoHeight { get => _imageCompanyLogoHeight; set => SetProperty(ref _imageCompanyLogoHeight, value); }
        public double ImageCompanyLogoWidth { get => _imageCompanyLogoWidth; set => SetProperty(ref _imageCompanyLogoWidth, value); }
    }
}
