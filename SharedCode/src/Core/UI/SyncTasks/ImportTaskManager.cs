/*
 * Keeps per-environment flags in LocalStorage that record whether the demo data has been loaded
 * from the cloud and whether two of its thresholds have been replaced. It also restores or
 * downloads a single project or mix by UUID. ImportDemoData and FixImportedDemoData each read
 * their flag first and set it only after success, so they can be called on every start and still
 * do the work at most once per environment. Both flag properties choose their storage key from
 * AppProperties.Instance().Environment. The project and mix imports first look for a local copy
 * and undelete it, and ask the cloud to sync the item only when no local copy exists.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Http;

using Xamarin.Forms;

using Core.Authentication;
using Core.Authentication.Model;
using Core.DAL.DBServices;
using Core.DAL.DBModel;
using Core.DAL.APICloudServices;
using Core.DAL.JsonModel;
using Core.Utility;
using Core.Utility.DialogUtil;
using Core.Utility.Services;
using Core.Utility.Exceptions;
using Core.Utility.Extentions;
using Core.Utility.Properties;



namespace Core.UI.SyncTasks
{
    public static class ImportTaskManager
    { 
        #region Constants
        /// <summary>
        /// Storage keys come in one imported/fixed pair per environment; the getters fall back to
        /// the Production pair for environment names they do not know.
        /// </summary>
        private const string KeyProductionDemoDataImported = "Core.UI.SyncTasks.ImportTaskManager.KeyProductionSmartRockDemoProjectImported";
        private const string KeyProductionDemoDataFixed = "Core.UI.SyncTasks.ImportTaskManager.KeyProductionDemoDataFixed";
        private const string KeyStagingDemoDataImported = "Core.UI.SyncTasks.ImportTaskManager.KeyStagingSmartRockDemoProjectImported";
        private const string KeyStagingDemoDataFixed = "Core.UI.SyncTasks.ImportTaskManager.KeyStagingDemoDataFixed";
        private const string KeyTestingDemoDataImported = "Core.UI.SyncTasks.ImportTaskManager.KeyTestingSmartRockDemoProjectImported";
        private const string KeyTestingDemoDataFixed = "Core.UI.SyncTasks.ImportTaskManager.KeyTestingDemoDataFixed";
        private const string KeyLocalDemoDataImported = "Core.UI.SyncTasks.ImportTaskManager.KeyLocalDemoDataImported";
        private const string KeyLocalDemoDataFixed = "Core.UI.SyncTasks.ImportTaskManager.KeyLocalDemoDataFixed";
        private const string KeyDynamicDemoDataImported = "Core.UI.SyncTasks.ImportTaskManager.KeyDynamicDemoDataImported";
        private const string KeyDynamicDemoDataFixed = "Core.UI.SyncTasks.ImportTaskManager.KeyDynamicDemoDataFixed";
        #endregion

        #region Public Methods
        /// <summary>
        /// Callers cannot await this method. The flag is set only when the cloud load reports true,
        /// so a false result leaves it unset and the next call tries again.
        /// </summary>
        public static async void ImportDemoData()
        {
            if (IsDemoDataImported)
                return;

            if (await CloudServiceManager.Current.LoadDemoDataFromCloudAsync())
                IsDemoDataImported = true;
        }

        /// <summary>
        /// Replaces two demo thresholds, found by fixed UUIDs, with copies under new UUIDs inside
        /// one transaction. The work runs only if at least one of them exists and is not deleted. A
        /// failed commit is the only path that returns before the flag is set, so that case is
        /// retried on the next call; every other path records the fix as done.
        /// </summary>
        public static void FixImportedDemoData()
        {
            if (IsDemoDataFixed)
                return;

            var dalServiceManager = new DALServiceManager("Production");
            var threshold = dalServiceManager.GetThresholdByUUID("2a437a80-8d23-4672-bedc-37d79a19ff06");
            var threshold2 = dalServiceManager.GetThresholdByUUID("2d766af1-f58d-43c3-8b5a-c99d8f4b1ccb");

            // The test is false for a missing threshold as well as for a deleted one, so null
            // lookups skip the transaction.
            if (threshold?.IsDeleted == false || threshold2?.IsDeleted == false)
            {
                if (dalServiceManager.StartTransaction())
                {
                    // Fix itself ignores a null or deleted threshold, so both calls are made even
                    // when only one threshold qualifies.
                    Fix(threshold, "5c8e9dda-7a6e-4f0d-86df-f3511f08ae2c", dalServiceManager);
                    Fix(threshold2, "311a6063-f036-4895-83c5-0368bf9a6b64", dalServiceManager);

                    if (!dalServiceManager.CommitTransaction())
                        return;
                }   
            }

            IsDemoDataFixed = true;
        }

        /// <summary>
        /// Copies the threshold under newUUID and adds the copy. It then points every active sensor
        /// that used the old threshold at the copy, and marks the old threshold deleted. Null or
        /// already-deleted thresholds are left untouched.
        /// </summary>
        private static void Fix(ParameterThreshold threshold, string newUUID, DALServiceManager dalServiceManager)
        {
            if (threshold?.IsDeleted == false)
            {
                var newThreshold = threshold.Copy();
                newThreshold.UUID = newUUID;

                dalServiceManager.Add(newThreshold);

                var sensors = dalServiceManager.GetAllActiveSensorsUsingThreshold(threshold);

                // A null or empty sensor list only skips the reassignment; the old threshold is
                // still marked deleted.
                if (sensors != null && sensors.Any())
                    sensors.ForEach(item => item.Threshold = newThreshold);

                threshold.IsDeleted = true;
            }
        }

        /// <summary>
        /// Outside SmartRock there is nothing to fix, so the getter reports true. In SmartRock it
        /// reads the key for the current environment; for example, "T" maps to the Testing key and
        /// "D" to the Staging key.
        /// </summary>
        public static bool IsDemoDataFixed
        {
            get
            {
                if (GlobalValues.App == AppType.SmartRock)
                {
                    switch (AppProperties.Instance().Environment)
                    {
                        case "Production":
                            return LocalStorage.GetBool(KeyProductionDemoDataFixed);

                        case "T":
                            return LocalStorage.GetBool(KeyTestingDemoDataFixed);

                        case "D":
                            return LocalStorage.GetBool(KeyStagingDemoDataFixed);

                        case "Local":
                            return LocalStorage.GetBool(KeyLocalDemoDataFixed);

                        case "Dynamic":
                            return LocalStorage.GetBool(KeyDynamicDemoDataFixed);

                        default:
                            return LocalStorage.GetBool(KeyProductionDemoDataFixed);
                    }
                }
                else
                    return true;
            }
            // Unlike the getter, the setter does no app check. It saves under the key for one of
            // the five listed environment names, saves nothing for any other name, and commits
            // LocalStorage in every case.
            set
            {
                switch (AppProperties.Instance().Environment)
                {
                    case "Production":
                        LocalStorage.Save(KeyProductionDemoDataFixed, value);
                        break;

                    case "T":
                        LocalStorage.Save(KeyTestingDemoDataFixed, value);
                        break;

                    case "D":
                        LocalStorage.Save(KeyStagingDemoDataFixed, value);
                        break;

                    case "Local":
                        LocalStorage.Save(KeyLocalDemoDataFixed, value);
                        break;

                    case "Dynamic":
                        LocalStorage.Save(KeyDynamicDemoDataFixed, value);
                        break;
                }

                LocalStorage.Commit();
            }
        }

        /// <summary>
        /// Uses the same environment-to-key mapping as IsDemoDataFixed but for every app type;
        /// unknown environment names read the Production key.
        /// </summary>
        public static bool IsDemoDataImported
        {
            get
            {
                switch (AppProperties.Instance().Environment)
                {
                    case "Production":
                        return LocalStorage.GetBool(KeyProductionDemoDataImported);

                    case "T":
                        return LocalStorage.GetBool(KeyTestingDemoDataImported);

                    case "D":
                        return LocalStorage.GetBool(KeyStagingDemoDataImported);

                    case "Local":
                        return LocalStorage.GetBool(KeyLocalDemoDataImported);

                    case "Dynamic":
                        return LocalStorage.GetBool(KeyDynamicDemoDataImported);

                    default:
                        return LocalStorage.GetBool(KeyProductionDemoDataImported);
                }                
            }
            set
            {
                switch (AppProperties.Instance().Environment)
                {
                    case "Production":
                        LocalStorage.Save(KeyProductionDemoDataImported, value);
                        break;

                    case "T":
                        LocalStorage.Save(KeyTestingDemoDataImported, value);
                        break;

                    case "D":
                        LocalStorage.Save(KeyStagingDemoDataImported, value);
                        break;

                    case "Local":
                        LocalStorage.Save(KeyLocalDemoDataImported, value);
                        break;

                    case "Dynamic":
                        LocalStorage.Save(KeyDynamicDemoDataImported, value);
                        break;
                }

                LocalStorage.Commit();
            }
        }

        /// <summary>
        /// If the project still exists locally, it is undeleted and committed, and an error toast
        /// appears if the commit fails. Otherwise a cloud sync of that project is queued on the
        /// main thread behind a cancellable loading dialog, and the outcome is shown as a success
        /// or failure toast.
        /// </summary>
        public static async Task ImportProject(string projectUUID)
        {
            var dalServices = new DALServiceManager("Production");
            var project = dalServices.GetProjectByUUID(projectUUID);

            if (project != null)
            {
                dalServices.Update(project);
                project.IsDeleted = false;

                if (!dalServices.CommitTransaction())
                    Dialog.ShowErrorLong(StringService.GetLocalizedString("all_import_fail"));
            }
            else
            {
                var cancelSrc = new CancellationTokenSource();

                var response = false;
                // The returned task completes once this work is queued; it does not wait for the
                // sync or the toasts, so callers cannot learn the outcome from it.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // The dialog receives cancelSrc and the sync receives its token, so the two
                    // share one cancellation source.
                    using (Dialog.ShowLoadingMessage("Importing", cancelSrc))
                    {
                        response = await CloudServiceManager.Current.SyncWithProjectUUIDAsync(projectUUID, null, cancelSrc?.Token ?? CancellationToken.None);

                        if (response)
                            Dialog.ShowSuccessLong(StringService.GetLocalizedString("all_import_success"));
                        else
                            Dialog.ShowErrorLong(StringService.GetLocalizedString("all_import_fail"));
                    }
                });
            }
        }

        /// <summary>
        /// Returns true when a local mix is undeleted and committed, or when the cloud sync of the
        /// mix succeeds. A failed local commit returns false and does not try the cloud.
        /// </summary>
        public static async Task<bool> ImportMix(string mixUUID)
        {
            var dalServices = new DALServiceManager("Production");
            var mix = dalServices.GetMixByUUID(mixUUID);

            if (mix != null)
            {
                dalServices.Update(mix);
                mix.IsDeleted = false;

                return dalServices.CommitTransaction();
            }
            else
            {
                // A null result or an exception object from the task runner gives false.
                return await TaskManager.StartNetworkBackgroundTask(async token => 
                {
                    var response = false;

                    // The runner's token is nullable; when it is null, the overload that takes no
                    // token is called.
                    if(token!= null)
                        response = await CloudServiceManager.Current.SyncWithMixUUIDAsync(mixUUID, null, token.Value);
                    else
                        response = await CloudServiceManager.Current.SyncWithMixUUIDAsync(mixUUID);   

                    if (response)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }, "Importing", 45) is true;
            }
        }
        #endregion
    }
}
