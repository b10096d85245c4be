using System.Collections.Generic;

namespace Core.Authentication.Model
{
    /// <summary>
    /// The users of a company or a project, as the server lists them (the asking user left out).
    /// </summary>
    public class CompanyUsersListResponse
    {
        public List<CompanyUser> Users { get; set; }
    }

    public class CompanyUser
    {
        public string UUID { get; set; }

        public string Email { get; set; }

        public string UserName { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Role { get; set; }

        public bool IsActive { get; set; }

        public bool IsWebAccess { get; set; }

        public bool IsAddToNewProjects { get; set; }

        public List<string> Projects { get; set; }

        /// <summary>
        /// Invited, but the invitation is not accepted yet.
        /// </summary>
        public bool PendingInvite { get; set; }
    }
}
