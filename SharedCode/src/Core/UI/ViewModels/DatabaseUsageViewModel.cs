/*
 * Exposes for binding the launch-time database usage and the current compaction logs.
 */
using Core.DAL;

namespace Core.UI.ViewModels
{
    public class DatabaseUsageViewModel
    {
        public DBCompactLogs.DBUsage CurrentDBUsage => DBResourceManager.DBUsageAtLaunch;

        public DBCompactLogs DBCompactLogs => DBResourceManager.GetCompactLogs();
    }
}
