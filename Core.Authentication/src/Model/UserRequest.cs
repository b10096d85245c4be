using System.Collections.Generic;

namespace Core.Authentication.Model
{
    /// <summary>
    /// A company user's settings as the edit-user form sends them, for an invitation update or a
    /// change of project access. Projects holds project UUIDs.
    /// </summary>
    public class UserRequest
    {
        public string Email { get; set; }

        public string UserName { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public int RoleId { get; set; }

        public bool IsActive { get; set; }

        public bool IsWebAccess { get; set; }

        public bool IsAddToNewProjects { get; set; }

        public List<string> Projects { get; set; }

        /// <summary>
        /// The user has not accepted the invitation yet.
        /// </summary>
        public bool pendingInvite { get; set; }
    }
}
