using System.IO;
using System.Threading.Tasks;

namespace Core.Azure.Services
{
    /// <summary>
    /// Blob uploads of the app: section and sensor photos, and the database backup. Each call
    /// answers whether the blob was stored.
    /// </summary>
    public interface IAzureStorage
    {
        Task<bool> UploadBackupFile(Stream stream, string key);

        Task<bool> UploadImage(byte[] bytes, string key);
    }
}
