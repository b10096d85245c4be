/*
 * Asynchronously maps a role name to an integer and lists role names, optionally including the
 * owner.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Core.Authentication.Utility.UserRole {
	public interface IUserRoleHelper {
		Task<int> GetRoleBasedOnString (String role);
		Task<List<string>> GetRolesList (bool isDisplayOwner = false);
	}
}
