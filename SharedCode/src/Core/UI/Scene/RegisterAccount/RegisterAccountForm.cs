/*
 * Holds the sign-up form's typed values as observable properties, and every setter goes through
 * SetProperty so bound views see each change. Company and CompanyId are two ways to name the
 * company, and the interactor accepts the form when either one is filled. The interactor reads
 * this object when it validates and copies its values, trimmed, into the registration request.
 */
using Core.Utility.Custom;

namespace Core.UI.Scene.RegisterAccount
{
    /// <summary>
    /// What the user types to register a company (or join one with its id).
    /// </summary>
    public class RegisterAccountForm : ObservableObject
    {
        private string _email;
        private string _company;
        private string _country;
        private string _companyId;
        private string _firstName;
        private string _lastName;
        private string _phone;
        private string _username;
        private string _password1;
        private string _password2;
        /// <summary>
        /// Starts true, so unless the user changes it the request says the person signing up owns
        /// the company.
        /// </summary>
        private bool _isOwner = true;
        private bool _isTermAndConditionAccepted;

        public string Email { get => _email; set => SetProperty(ref _email, value); }
        public string Company { get => _company; set => SetProperty(ref _company, value); }
        public string Country { get => _country; set => SetProperty(ref _country, value); }
        public string CompanyId { get => _companyId; set => SetProperty(ref _companyId, value); }
        public string FirstName { get => _firstName; set => SetProperty(ref _firstName, value); }
        public string LastName { get => _lastName; set => SetProperty(ref _lastName, value); }
        public string Phone { get => _phone; set => SetProperty(ref _phone, value); }
        public string Username { get => _username; set => SetProperty(ref _username, value); }
        public string Password1 { get => _password1; set => SetProperty(ref _password1, value); }
        public string Password2 { get => _password2; set => SetProperty(ref _password2, value); }

        /// <summary>
        /// The person signing up owns the company.
        /// </summary>
        public bool IsOwner { get => _isOwner; set => SetProperty(ref _isOwner, value); }

        /// <summary>
        /// Registration stops with an alert until this is true, and it is checked only after every
        /// field passes.
        /// </summary>
        public bool IsTermAndConditionAccepted { get => _isTermAndConditionAccepted; set => SetProperty(ref _isTermAndConditionAccepted, value); }
    }
}
