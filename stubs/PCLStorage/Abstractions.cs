// Stand-in for the PCLStorage package: the interfaces and enums the app uses (on System.IO).
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace PCLStorage
{
    public enum FileAccess
    {
        Read,
        ReadAndWrite
    }

    public enum CreationCollisionOption
    {
        ReplaceExisting,
        OpenIfExists
    }

    public enum ExistenceCheckResult
    {
        NotFound,
        FileExists,
        FolderExists
    }

    public interface IFileSystem
    {
        /// <summary>The app's own storage folder.</summary>
        IFolder LocalStorage { get; }

        /// <summary>Null when no file is at that path.</summary>
        Task<IFile> GetFileFromPathAsync(string path, CancellationToken cancellationToken = default);

        /// <summary>Null when no folder is at that path.</summary>
        Task<IFolder> GetFolderFromPathAsync(string path, CancellationToken cancellationToken = default);
    }

    public interface IFile
    {
        string Name { get; }

        string Path { get; }

        Task<Stream> OpenAsync(FileAccess fileAccess, CancellationToken cancellationToken = default);

        Task DeleteAsync(CancellationToken cancellationToken = default);
    }

    public interface IFolder
    {
        string Path { get; }

        Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default);

        /// <summary>Throws FileNotFoundException when the file is missing.</summary>
        Task<IFile> GetFileAsync(string name, CancellationToken cancellationToken = default);

        Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default);

        Task<ExistenceCheckResult> CheckExistsAsync(string name, CancellationToken cancellationToken = default);

        Task DeleteAsync(CancellationToken cancellationToken = default);
    }
}
