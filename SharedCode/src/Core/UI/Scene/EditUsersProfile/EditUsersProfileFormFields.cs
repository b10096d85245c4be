using System.Collections.Generic;
using Core.Utility.Custom;

namespace Core.UI.Scene.EditUsersProfile
{
    /// <summary>
    /// Bindable state of the company-user form: names, the read-only e-mail and user name, the
    /// role, the active flag and the project access choices.
    /// </summary>
    public class EditUsersProfileFormFields : ObservableObject
    {
        private string _firstName;
        private string _lastName;
        private string _email;
        private string _userName;
        private string _roleSelected;
        private bool _isActive;
        private bool _allCompanyProjects = true;
        private string _selectedProjectsValue;
        private bool _isAddToNewProjects;
        private bool _isWebAccess;
        private List<string> _projectUUIDList = new List<string>();

        public string FirstName { get => _firstName; set => SetProperty(ref _firstName, value); }

        public string LastName { get => _lastName; set => SetProperty(ref _lastName, value); }

        public string Email { get => _email; set => SetProperty(ref _email, value); }

        public string UserName { get => _userName; set => SetProperty(ref _userName, value); }

        /// <summary>
        /// Role name as the role picker offers it, e.g. "admin".
        /// </summary>
        public string RoleSelected { get => _roleSelected; set => SetProperty(ref _roleSelected, value); }

        public bool IsActive { get => _isActive; set => SetProperty(ref _isActive, value); }

        /// <summary>
        /// True gives access to every company project; false limits it to ProjectUUIDList.
        /// </summary>
        public bool AllCompanyProjects { get => _allCompanyProjects; set => SetProperty(ref _allCompanyProjects, value); }

        /// <summary>
        /// Short text of the chosen projects, e.g. "3 projects".
        /// </summary>
        public string SelectedProjectsValue { get => _selectedProjectsValue; set => SetProperty(ref _selectedProjectsValue, value); }

        public bool IsAddToNewProjects { get => _isAddToNewProjects; set => SetProperty(ref _isAddToNewProjects, value); }

        public bool IsWebAccess { get => _isWebAccess; set => SetProperty(ref _isWebAccess, value); }

        public List<string> ProjectUUIDList
        {
            get => _projectUUIDList;
            set
            {
                _projectUUIDList = value ?? new List<string>();
                OnPropertyChanged(nameof(ProjectUUIDList));
            }
        }
    }
}
