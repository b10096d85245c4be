/*
 * Maps role names to numeric role ids and lists role names for display. GetRolesList fetches roles
 * from the cloud service and refills a shared id-to-name dictionary for the current app type,
 * dropping "owner" unless asked not to. GetRoleBasedOnString reads that dictionary, filling it
 * first when empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.Authentication.CloudAuthenticationServices;
using Core.Authentication.Model;
using Core.Utility;

namespace Core.Authentication.Utility.UserRole
{
    public class UserRoleHelper : IUserRoleHelper
    {
        ICloudAuthenticationServiceManager service = ServiceLocator.GetService<ICloudAuthenticationServiceManager>();

        Dictionary<int, string> RoleDictionary { get; set; }

        public async Task<int> GetRoleBasedOnString(string role)
        {
            if (RoleDictionary != null && RoleDictionary.Count > 0)
            {
                // Matching is by substring on the lowercased input, so "Admin" finds the first
                // name containing "admin"; with no match the default key 0 is returned.
                return RoleDictionary.FirstOrDefault(x => 
                                                     x.Value.Contains(role.ToLowerInvariant())).Key;
            }
            else
            {
                // The default argument applies here, so the refilled dictionary has no owner
                // entry.
                await GetRolesList();
                return RoleDictionary.FirstOrDefault(x => 
                                                     x.Value.Contains(role.ToLowerInvariant())).Key;
            }
        }

        public async Task<List<string>> GetRolesList(bool isDisplayOwner = false)
        {
            var rolesList = await service.GetRoles();
			// Rebuilt on every call; Add throws if one RoleId appears twice.
			RoleDictionary = new Dictionary<int, string>();
			List<string> rolesArray = new List<string>();

			if (Account.RoleList != null && Account.RoleList.Count > 0)
            {
                return Account.RoleList;                   
            }
            else
            {
				if (rolesList != null)
				{
					if (GlobalValues.App == AppType.SmartConcreteQA)
					{
						foreach (RoleList r in rolesList.SmartConcreteRoles)
						{
							RoleDictionary.Add(r.RoleId, r.RoleName);
						}
					}
					else
					{
						foreach (RoleList r in rolesList.SmartRockRoles)
						{
							RoleDictionary.Add(r.RoleId, r.RoleName);
						}
					}

					if (RoleDictionary.Count > 0)
					{
						//removing Owner role before displaying
						if (!isDisplayOwner)
						{
							// ToList copies the matches so removal does not alter the dictionary
							// mid-enumeration.
							foreach(var kp in RoleDictionary.Where(kv => kv.Value == "owner").ToList())
							{
								RoleDictionary.Remove(kp.Key);
							}
						}

						rolesArray = RoleDictionary.Values.ToList();
					}
				}
            }
            return rolesArray;
        }
    }
}
