using System.Collections.Generic;

namespace Core.Authentication.Model
{
    /// <summary>
    /// The roles a user can be given, per app.
    /// </summary>
    public class RolesListRequest
    {
        public List<RoleList> SmartRockRoles { get; set; }

        public List<RoleList> SmartConcreteRoles { get; set; }
    }

    public class RoleList
    {
        public int RoleId { get; set; }

        /// <summary>
        /// In lower case: "owner", "admin"...
        /// </summary>
        public string RoleName { get; set; }
    }
}
