using Core.Utility.Custom;

namespace SharedCode.UI.Scene.RoleDefinitions
{
    /// <summary>
    /// One role of the role picker: its name, what it may do, and whether it is the picked one.
    /// </summary>
    public class RoleDefinitionsFields : ObservableObject
    {
        private string _roleName;
        private string _roleDescription;
        private bool _isSelected;

        /// <summary>
        /// The role as the cloud names it, in lower case ("admin", "member"...).
        /// </summary>
        public string RoleName
        {
            get => _roleName;
            set => SetProperty(ref _roleName, value);
        }

        public string RoleDescription
        {
            get => _roleDescription;
            set => SetProperty(ref _roleDescription, value);
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }
}
