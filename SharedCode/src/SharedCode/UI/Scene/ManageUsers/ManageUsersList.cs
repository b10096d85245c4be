using System.Collections.Generic;

namespace SharedCode.UI.Scene.ManageUsers
{
    /// <summary>
    /// One group of the user list (pending, active or inactive users) under its heading.
    /// </summary>
    public class ManageUsersList : List<ManageUsersFields>
    {
        public ManageUsersList()
        {
        }

        public ManageUsersList(string heading, IEnumerable<ManageUsersFields> users) : base(users)
        {
            Heading = heading;
        }

        public string Heading { get; set; }
    }
}
