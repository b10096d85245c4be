using System.IO;
using System.Threading.Tasks;

namespace Core.Azure.Services.Mock
{
    /// <summary>
    /// Storage used in mock mode (GlobalValues.IsMockup): stores nothing and answers every upload
    /// with the status given at creation, so tests can play success and failure.
    /// </summary>
    public class AzureStorageMock : IAzureStorage
    {
        private readonly bool _status;

        public AzureStorageMock(bool status)
        {
            _status = status;
        }

        public Task<bool> UploadBackupFile(Stream stream, string key)
        {
            return Task.FromResult(_status);
        }

        public Task<bool> UploadImage(byte[] bytes, string key)
        {
            return Task.FromResult(_status);
        }
    }
}
