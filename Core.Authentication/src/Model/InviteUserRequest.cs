using System.Collections.Generic;

namespace Core.Authentication.Model
{
    /// <summary>
    /// The invite form. RoleId is a RoleList.RoleId; Projects holds project UUIDs and is ignored
    /// when AllCompanyProjects is set. The server answers with one of the quoted invite codes of
    /// GTConstant.
    /// </summary>
    public class InviteUserRequest
    {
        public string Email { get; set; }

        public int RoleId { get; set; }

        public bool WebAccess { get; set; }

        public bool AllCompanyProjects { get; set; }

        public List<string> Projects { get; set; }

        public bool AddToNewProjects { get; set; }
    }
}
