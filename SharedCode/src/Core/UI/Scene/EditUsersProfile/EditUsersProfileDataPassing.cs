/*
 * Exposes the user profile editor's data store so it can be read or replaced.
 */
using SharedCode.UI.Scene.EditUsersProfile;

namespace Core.UI.Scene.EditUsersProfile
{
	public interface EditUsersProfileDataPassing
	{
		EditUsersProfileDataStore DataStore { get; set; }
	}
}
