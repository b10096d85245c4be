using System.Collections.Generic;
using Core.Utility.Custom;

namespace SharedCode.UI.Scene.InviteUser
{
    /// <summary>
    /// Bindable state of the invitation form. From a project the choice is "this project only"
    /// or "this and all current projects"; from the company it is "all projects" or "select
    /// projects".
    /// </summary>
    public class InviteUserFormFields : ObservableObject
    {
        private string _email;
        private string _roleSelected;
        private bool _thisProjectOnly = true;
        private bool _thisAndCurrentProjects;
        private bool _allCompanyProjects = true;
        private bool _selectProjects;
        private string _selectedProjectsValue;
        private bool _automaticallyAddToNewProjects;
        private bool _webAccess;
        private List<string> _projectUUIDList = new List<string>();

        public string Email { get => _email; set => SetProperty(ref _email, value); }

        public string RoleSelected { get => _roleSelected; set => SetProperty(ref _roleSelected, value); }

        public bool ThisProjectOnly { get => _thisProjectOnly; set => SetProperty(ref _thisProjectOnly, value); }

        public bool ThisAndCurrentProjects { get => _thisAndCurrentProjects; set => SetProperty(ref _thisAndCurrentProjects, value); }

        public bool AllCompanyProjects { get => _allCompanyProjects; set => SetProperty(ref _allCompanyProjects, value); }

        public bool SelectProjects { get => _selectProjects; set => SetProperty(ref _selectProjects, value); }

        /// <summary>
        /// Short text of the chosen projects, e.g. "3 projects".
        /// </summary>
        public string SelectedProjectsValue { get => _selectedProjectsValue; set => SetProperty(ref _selectedProjectsValue, value); }

        public bool AutomaticallyAddToNewProjects { get => _automaticallyAddToNewProjects; set => SetProperty(ref _automaticallyAddToNewProjects, value); }

        public bool WebAccess { get => _webAccess; set => SetProperty(ref _webAccess, value); }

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
