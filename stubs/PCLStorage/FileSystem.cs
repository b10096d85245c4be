// Stand-in for the PCLStorage package: FileSystem.Current and its files and folders, on System.IO.
// LocalStorage is the host's data folder (Xamarin.Essentials.FileSystem.AppDataDirectory).
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace PCLStorage
{
    public static class FileSystem
    {
        public static IFileSystem Current { get; } = new DiskFileSystem();
    }

    class DiskFileSystem : IFileSystem
    {
        public IFolder LocalStorage => new DiskFolder(Xamarin.Essentials.FileSystem.AppDataDirectory);

        public Task<IFile> GetFileFromPathAsync(string path, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            IFile file = File.Exists(path) ? new DiskFile(path) : null;
            return Task.FromResult(file);
        }

        public Task<IFolder> GetFolderFromPathAsync(string path, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            IFolder folder = Directory.Exists(path) ? new DiskFolder(path) : null;
            return Task.FromResult(folder);
        }
    }

    class DiskFile : IFile
    {
        public DiskFile(string path)
        {
            Path = System.IO.Path.GetFullPath(path);
        }

        public string Name => System.IO.Path.GetFileName(Path);

        public string Path { get; }

        /// <summary>
        /// The stream is a FileStream positioned at the start; ReadAndWrite neither truncates nor
        /// appends.
        /// </summary>
        public Task<Stream> OpenAsync(FileAccess fileAccess, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // In this stub, every method here does its file work synchronously and returns an
            // already completed task. The real PCLStorage library first moves off the calling
            // thread, so a call made from the UI thread here blocks that thread until the disk
            // work ends.
            Stream stream = fileAccess == FileAccess.Read
                ? new FileStream(Path, FileMode.Open, System.IO.FileAccess.Read, FileShare.ReadWrite)
                : new FileStream(Path, FileMode.Open, System.IO.FileAccess.ReadWrite, FileShare.Read);
            return Task.FromResult(stream);
        }

        public Task DeleteAsync(CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (!File.Exists(Path))
            {
                throw new FileNotFoundException("File does not exist: " + Path, Path);
            }

            File.Delete(Path);
            return Task.CompletedTask;
        }
    }

    class DiskFolder : IFolder
    {
        public DiskFolder(string path)
        {
            Path = System.IO.Path.GetFullPath(path);
        }

        public string Path { get; }

        public Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var path = System.IO.Path.Combine(Path, desiredName);
            if (option == CreationCollisionOption.ReplaceExisting || !File.Exists(path))
            {
                // Creates an empty file, or empties the one already there.
                using (new FileStream(path, FileMode.Create, System.IO.FileAccess.Write))
                {
                }
            }

            IFile file = new DiskFile(path);
            return Task.FromResult(file);
        }

        public Task<IFile> GetFileAsync(string name, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var path = System.IO.Path.Combine(Path, name);
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("File does not exist: " + path, path);
            }

            IFile file = new DiskFile(path);
            return Task.FromResult(file);
        }

        public Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var path = System.IO.Path.Combine(Path, desiredName);
            if (option == CreationCollisionOption.ReplaceExisting && Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }

            Directory.CreateDirectory(path);
            IFolder folder = new DiskFolder(path);
            return Task.FromResult(folder);
        }

        public Task<ExistenceCheckResult> CheckExistsAsync(string name, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var path = System.IO.Path.Combine(Path, name);
            var result = File.Exists(path) ? ExistenceCheckResult.FileExists
                : Directory.Exists(path) ? ExistenceCheckResult.FolderExists
                : ExistenceCheckResult.NotFound;
            return Task.FromResult(result);
        }

        public Task DeleteAsync(CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (!Directory.Exists(Path))
            {
                throw new DirectoryNotFoundException("Folder does not exist: " + Path);
            }

            Directory.Delete(Path, true);
            return Task.CompletedTask;
        }
    }
}
