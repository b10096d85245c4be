using System.Collections.Generic;
using System.Linq;

namespace Core.Authentication.Model
{
    /// <summary>
    /// Company users split for the manage-users screen: pending invitations, active users and
    /// inactive users. Each user is in exactly one list.
    /// </summary>
    public class CompanyUserList
    {
        public List<CompanyUser> PendingUsersList { get; set; } = new List<CompanyUser>();

        public List<CompanyUser> ActiveUsersList { get; set; } = new List<CompanyUser>();

        public List<CompanyUser> InActiveUsersList { get; set; } = new List<CompanyUser>();

        public CompanyUserList()
        {
        }

        public CompanyUserList(IEnumerable<CompanyUser> users)
        {
            foreach (var user in users ?? Enumerable.Empty<CompanyUser>())
            {
                if (user.PendingInvite)
                {
                    PendingUsersList.Add(user);
                }
                else if (user.IsActive)
                {
                    ActiveUsersList.Add(user);
                }
                else
                {
                    InActiveUsersList.Add(user);
                }
            }
        }
    }
}
