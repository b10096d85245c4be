/*
 * Runs a one-time V1 to V2 database migration, then posts a migration message on the main thread
 * whose loading task is a SmartRock project sync. It also marks given projects read-only. Both
 * methods build their DALServiceManager for the "Production" environment.
 */
using System;
using System.Collections.Generic;
using Core.Authentication.Model;
using Core.DAL.DBModel;
using Core.DAL.DBServices;
using Core.Utility;
using Core.Utility.Messages;
using Core.Utility.Properties;
using Core.Utility.Services;
using Xamarin.Forms;

namespace Core.UI.SyncTasks
{
    public static class DBMigrationTaskManager
    {
        public static async System.Threading.Tasks.Task MigrateDBV1ToV2(object sender)
        {
            // The flag is cleared only after the migration is awaited, so a migration that throws
            // leaves it set and the migration runs again on the next call.
            if (!AppProperties.Instance().NeedDBMigrationV1ToV2)
                return;

            var environment = "Production";
            var dalservice = new DALServiceManager(environment);
            await dalservice.MigrateDBV1ToV2();

            Device.BeginInvokeOnMainThread(
                () => MessagingCenter.Send(sender, "message", new Message()
                {
                    Type = MessageType.MigrationData,
                    Text = StringService.GetLocalizedString("foreground_migration"),
                    TaskDuringLoading = SyncCloudTaskManager.SyncProjects(true, AccountType.SmartRock),
                })
            );

            AppProperties.Instance().NeedDBMigrationV1ToV2 = false;
        }

        public static bool SetProjectReadOnly(IList<Project> projectsToTransfer)
        {
            var environment = "Production";
            var dalservice = new DALServiceManager(environment);
            // The boolean result of SetProjectToReadOnly is returned unchanged.
            var getReadOnly = dalservice.SetProjectToReadOnly(projectsToTransfer);
            if (getReadOnly)
                return true;
            else
                return false;
        }
    }
}
