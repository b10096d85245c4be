/*
 * Uploads a stream or a byte array as a named blob, each kind into its own container under the
 * account URI from PropertyGenerator. Both paths share GetContainer, which builds a client and
 * creates the container with the given public access when it is absent. Both methods return false
 * for missing input and for any failure, which they log instead of throwing, so callers see only a
 * success flag.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using Core.Utility;
using Core.Utility.Properties;

namespace Core.Azure.Services
{
    /// <summary>
    /// Stores the blobs in the storage account of PropertyGenerator.GetAzureAcountURI, in the
    /// containers it names ("test-images" for photos, readable by their link, and "backup-xamarin"
    /// for backups). A container is created on its first upload.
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
                // PublicAccessType.None keeps backups readable only through the account's
                // credentials.
                var container = await GetContainer(PropertyGenerator.GetBackupFileContainerReferenceName(), PublicAccessType.None);
                // The overwrite flag true replaces an existing blob with the same key instead of
                // failing.
                await container.GetBlobClient(key).UploadAsync(stream, true);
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
                // PublicAccessType.Blob lets anyone read a blob by its link but not list the
                // container.
                var container = await GetContainer(PropertyGenerator.GetImagesContainerReferenceName(), PublicAccessType.Blob);
                await container.GetBlobClient(key).UploadAsync(new BinaryData(bytes), true);
                return true;
            }
            catch (Exception e)
            {
                Logger.Debug(e);
                return false;
            }
        }

        private static async Task<BlobContainerClient> GetContainer(string name, PublicAccessType access)
        {
            // A new client is built on every upload, so CreateIfNotExistsAsync also makes a
            // request on every upload, not only the first.
            var container = new BlobContainerClient(PropertyGenerator.GetAzureAcountURI(), name);
            await container.CreateIfNotExistsAsync(access);
            return container;
        }
    }
}
