/*
 * Permission kinds numbered 0 to 8, each with its own value.
 */
namespace Core.Authentication.Model {
	public enum PermissionType {
		AppTransfer  = 0,
		AppConnect  = 1,
		AppEdit  = 2,
		AppView = 3,
		AppDelete  = 4,
		AppMix = 5,
		Share = 6,
		LocalDelete = 7,
		ArchiveProject = 8
	}
}
