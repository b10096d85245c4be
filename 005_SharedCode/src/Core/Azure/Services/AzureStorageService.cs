using System;
using System.IO;
using System.Threading.Tasks;
using Core.Utility;
using Core.Utility.Properties;

namespace Core.Azure.Services
{
    /// <summary>
    /// Stores the blobs in the containers named by PropertyGenerator ("test-images" for photos,
    /// "backup-xamarin" for backups). The storage account is an outside service that this build
    /// does not reach, so the account is kept as a "blob" folder in the app's data folder, one
    /// sub-folder per container and one file per blob key.
    /// </summary>
    public class AzureStorageService : IAzureStorage
    {
        public async Task<bool> UploadBackupFile(Stream stream, string key)
        {
            if (stream == null || string.IsNullOrEmpty(key))
            {
                return false;
            }
            try
            {
                using (var blob = File.Create(GetBlobPath(PropertyGenerator.GetBackupFileContainerReferenceName(), key)))
                {
                    await stream.CopyToAsync(blob);
                }
                return true;
            }
            catch (Exception e)
            {
                Logger.Debug(e);
                return false;
            }
        }

        public async Task<bool> UploadImage(byte[] bytes, string key)
        {
            if (bytes == null || string.IsNullOrEmpty(key))
            {
                return false;
            }
            try
            {
                using (var blob = File.Create(GetBlobPath(PropertyGenerator.GetImagesContainerReferenceName(), key)))
                {
                    await blob.WriteAsync(bytes, 0, bytes.Length);
                }
                return true;
            }
            catch (Exception e)
            {
                Logger.Debug(e);
                return false;
            }
        }

        /// <summary>
        /// Path of the blob, creating its container folder. Only the file name part of the key is
        /// used, so a key cannot leave the container.
        /// </summary>
        private static string GetBlobPath(string container, string key)
        {
            string folder = Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "blob", container);
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, Path.GetFileName(key));
        }
    }
}
