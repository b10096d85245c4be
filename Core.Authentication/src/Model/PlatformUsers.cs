using System.Collections.Generic;

namespace Core.Authentication.Model
{
    /// <summary>
    /// The user's membership of one company: the company, whether the membership is active, and
    /// the user's role in each app.
    /// </summary>
    public class PlatformUsers
    {
        public PlatformUsersCompany PlatformUsers_Company { get; set; }

        public bool IsActive { get; set; }

        public PlatformUsersRoles Roles { get; set; }
    }

    public class PlatformUsersCompany
    {
        public string UUID { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Names of the apps the company may use, as AppType names (compared ignoring case).
        /// </summary>
        public List<string> AccessApps { get; set; }

        public PlatformCompanyType Type { get; set; }
    }

    /// <summary>
    /// A role is null for an app in which the user has none.
    /// </summary>
    public class PlatformUsersRoles
    {
        public PlatformUsersRole SmartRockRole { get; set; }

        public PlatformUsersRole SmartConcreteRole { get; set; }
    }

    public class PlatformUsersRole
    {
        /// <summary>
        /// The role name in lower case: "owner", "admin"...
        /// </summary>
        public string RoleString { get; set; }

        /// <summary>
        /// Sent as integers.
        /// </summary>
        public List<PermissionType> Permissions { get; set; }
    }
}
