/*
 * Two fixed objects; code locking on the same one shares one monitor.
 */
namespace Core.Utility
{
	public static class ThreadResourceManager
	{
		public static readonly object DBLocker = new object();
		public static readonly object LocalStorageLocker = new object();
	}
}
