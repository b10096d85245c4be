using System.Collections.Generic;
using Core.Authentication.Model;
using Core.Utility.Custom;

namespace SharedCode.UI.Scene.ManageUsers
{
    /// <summary>
    /// One row of the user list, filled from the company user the cloud returned. Each setter
    /// raises a change only when the value differs.
    /// </summary>
    public class ManageUsersFields : ObservableObject
    {
        private string _fullName;
        private string _email;
        private string _role;
        private bool _hasProjectAccess;
        private bool _isProjectAccessVisible;

        public ManageUsersFields()
        {
        }

        public ManageUsersFields(CompanyUser user)
        {
            User = user;
            var name = ((user.FirstName ?? string.Empty) + " " + (user.LastName ?? string.Empty)).Trim();
            // A pending invitation has no name yet, so its e-mail is its title.
            FullName = string.IsNullOrEmpty(name) ? (string.IsNullOrEmpty(user.UserName) ? user.Email : user.UserName) : name;
            Email = user.Email;
            Role = user.Role;
        }

        /// <summary>
        /// The company user as the cloud returned it.
        /// </summary>
        public CompanyUser User { get; set; }

        public string FullName
        {
            get => _fullName;
            set => SetProperty(ref _fullName, value);
        }

        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        public string Role
        {
            get => _role;
            set => SetProperty(ref _role, value);
        }

        public bool PendingInvite => User?.PendingInvite ?? false;

        public bool IsActive => User?.IsActive ?? false;

        public List<string> Projects => User?.Projects ?? new List<string>();

        /// <summary>
        /// The switch state of the project access column; it may differ from the cloud's state
        /// until the update has gone through.
        /// </summary>
        public bool HasProjectAccess
        {
            get => _hasProjectAccess;
            set => SetProperty(ref _hasProjectAccess, value);
        }

        /// <summary>
        /// Whether the cloud currently grants this user the project.
        /// </summary>
        public bool ProjectAccessOnServer { get; set; }

        /// <summary>
        /// The project access switch is shown only when the list is opened for one project.
        /// </summary>
        public bool IsProjectAccessVisible
        {
            get => _isProjectAccessVisible;
            set => SetProperty(ref _isProjectAccessVisible, value);
        }

        /// <summary>
        /// True when the text is empty or found in the name, e-mail or role (case ignored).
        /// </summary>
        public bool Matches(string searchText)
        {
            if (string.IsNullOrWhiteSpace(searchText))
            {
                return true;
            }
            var text = searchText.Trim();
            return Contains(FullName, text) || Contains(Email, text) || Contains(Role, text) || Contains(User?.UserName, text);
        }

        private static bool Contains(string value, string text)
        {
            return value != null && value.IndexOf(text, System.StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
