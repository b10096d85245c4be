/*
 * Sets AppProperties.CompanyHasOnlyOwner from the company's user lists. The flag is reset to false
 * first, so it stays false when the fetch returns null. It becomes true only when the pending,
 * active and inactive lists are all empty.
 */
using System;
using System.Threading.Tasks;
using Core.Utility.Properties;
using SharedCode.UI.SyncTasks;

namespace SmartRock.Utility
{
    public static class CheckUsersInCompanyHelper
    {
       public static async Task CompanyHasNoOtherUsers()
        {
            var companyUsers = await ManageUsersTaskManager.GetUsersForCompany(false);
            AppProperties.Instance().CompanyHasOnlyOwner = false;
            if (companyUsers != null)
            {
                if (companyUsers.PendingUsersList.Count == 0 && companyUsers.ActiveUsersList.Count == 0 && companyUsers.InActiveUsersList.Count == 0)
                {
                    AppProperties.Instance().CompanyHasOnlyOwner = true;
                }

            }
        }
    }
}
