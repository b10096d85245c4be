/*
 * Uploads a local file's contents to Azure storage under a caller-given key, using a mock store
 * when GlobalValues.IsMockup is set. UploadBackupRealmFile uses this to push the backup Realm
 * database copy, retrying once a minute until it succeeds. After a successful upload it deletes
 * the local copy and resets BackupRealmPathV1ToV2.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Core.Azure.Services;
using Core.Azure.Services.Mock;
using Core.DAL;
using Core.DAL.DBModel;
using Core.Utility;
using Core.Utility.Properties;
using Core.Utility.Services;
using PCLStorage;
using FileAccess = PCLStorage.FileAccess;
using Realms;

namespace Core.UI.SyncTasks
{
    public static class AzureFileUpladingTaskManager
    {
   

        public static async Task<bool> UploadFile(IFile file, string key, bool mockAzureStatus = true) {
            IAzureStorage azureStorage;
            if (!GlobalValues.IsMockup) {
                azureStorage = new AzureStorageService();
            }
            else {
                azureStorage = new AzureStorageMock(mockAzureStatus);
            }
            // The read stream stays open until the upload task finishes and is disposed
            // afterwards, even if the upload throws.
            using (Stream stream = await file.OpenAsync(FileAccess.Read)) {
                return await azureStorage.UploadBackupFile(stream, key);
            }
        }

        public static async Task UploadBackupRealmFile() {
            IFile backupRealmFile = await DBResourceManager.GetBackupRealmFileAsync();
            if (backupRealmFile == null) {
                return;
            }

            var deviceInformation = ServiceLocator.GetService<IDeviceInformation>();
            // The key is built once, so every retry uploads to the same key, for example "SR" +
            // UUID "abc" + seconds 12345 gives "SRabc12345.realm.copy".
            string key = "SR" + deviceInformation.DeviceUUID + DateTimeTool.GetUTCDateTimeStampInSecond() + ".realm.copy";

            bool uploaded = false;

            // There is no retry limit, and an exception from UploadFile ends the loop without
            // deleting the file.
            while(!uploaded) {
                uploaded = await UploadFile(backupRealmFile, key);
                if (uploaded) {
                    await backupRealmFile.DeleteAsync();
                    AppProperties.Instance().BackupRealmPathV1ToV2 = "Never";
                } else {
                    await Task.Delay(TimeSpan.FromSeconds(60));
                }
            }
        }
        
        
    }
}
