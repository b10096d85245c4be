using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using PCLStorage;
using Splat;
using Xamarin.Forms;
using Core.Utility.Properties;
using Core.Utility.Services;
using FileAccess = PCLStorage.FileAccess;

namespace Core.Utility
{
    /// <summary>
    /// Static helper over PCLStorage. Path-based members resolve against a device root folder that
    /// is looked up once and then cached for the life of the process.
    /// </summary>
    public static class FileManager
    {
        /// <summary>
        /// Stays null until a platform branch resolves it, so each call tries again until one
        /// succeeds.
        /// </summary>
        static IFolder _deviceRoot;

        /// <summary>
        /// Set on the first successful call of CreateAndOpenSmartRockRootAsync and reused after
        /// that without touching the file system.
        /// </summary>
        static IFolder _smartRockRootFolder;
        static IFolder _smartRockImageFolder;
        static IFolder _smartRockReportFolder;

        /// <summary>
        /// Create directory in root folder
        /// </summary>
        /// <returns>The and open directory in root async.</returns>
        /// <param name="directory">Directory.</param>
        public static async Task<IFolder> CreateAndOpenDirectoryInRootAsync(string directory)
        {
            try
            {
                // If the root cannot be resolved, the call below throws on the null root and the
                // catch returns null.
                var root = await GetRootFolderAsync();
                return await root.CreateFolderAsync(directory, CreationCollisionOption.OpenIfExists);
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
                return null;
            }
        }

        /// <summary>
        /// Returns null on platforms other than iOS and Android, and on Android while
        /// GlobalValues.RootPath is unset. A null result is not cached, so a later call can still
        /// succeed.
        /// </summary>
        static async Task<IFolder> GetRootFolderAsync()
        {
            if (_deviceRoot != null)
            {
                return _deviceRoot;
            }

            string rootPath;
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    rootPath = FileSystem.Current.LocalStorage.Path;
                    // Walks up from the local storage path to the nearest ancestor whose name ends
                    // in "Documents" (case-insensitive). For example, "/x/Documents/y" becomes
                    // "/x/Documents".
                    while (!rootPath.EndsWith("Documents", StringComparison.OrdinalIgnoreCase))
                    {
                        rootPath = Path.GetDirectoryName(rootPath);
                    }

                    if (rootPath.Contains("Documents"))
                    {
                        _deviceRoot = await FileSystem.Current.GetFolderFromPathAsync(rootPath);
                    }

                    break;
                case Device.Android:
                    // The platform project must set GlobalValues.RootPath before any file call;
                    // until then every root-based call fails.
                    rootPath = GlobalValues.RootPath;
                    if (rootPath == null)
                    {
                        return null;
                    }

                    _deviceRoot = await FileSystem.Current.GetFolderFromPathAsync(rootPath);
                    break;
            }

            return _deviceRoot;
        }

        /// <summary>
        /// Delete Directory
        /// </summary>
        /// <returns>The directory asyc.</returns>
        /// <param name="path">Path.</param>
        public static async Task<bool> DeleteDirectoryAsync(string path)
        {
            try
            {
                // OpenIfExists creates the folder if it is missing, so asking to delete a folder
                // that did not exist still ends in true.
                var file = await (await GetRootFolderAsync()).CreateFolderAsync(path, CreationCollisionOption.OpenIfExists);
                await file.DeleteAsync();
                return true;
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
                return false;
            }
        }

        /// <summary>
        /// Check folder is exist or not
        /// </summary>
        /// <returns>The directory exist async.</returns>
        /// <param name="folderName">Folder name.</param>
        public static async Task<bool> IsFolderExistAsync(string folderName)
        {
            // Only a folder counts, so a file with that name gives false. There is no catch here,
            // so errors, including a null root, reach the caller.
            var result = await (await GetRootFolderAsync()).CheckExistsAsync(folderName);
            if (result == ExistenceCheckResult.FolderExists)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Opens under Xamarin.Essentials' AppDataDirectory, not the PCLStorage root. OpenOrCreate
        /// does not truncate, so writing fewer bytes than an existing file leaves its old tail in
        /// place. The caller owns and disposes the stream.
        /// </summary>
        public static FileStream CreateFileAtAppDirectory(string fileName)
        {
            return new FileStream(Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, fileName),
                FileMode.OpenOrCreate, System.IO.FileAccess.Write);
        }

        /// <summary>
        /// This function will try to duplicate the given Ifile
        /// </summary>
        /// <returns>The duplicate if non exists</returns>
        /// <param name="file">File name</param>
        public static async Task<IFile> Duplicate(IFile file)
        {
            // The copy sits beside the source as "<name>.copy", so "a.jpg" becomes "a.jpg.copy".
            string parentFolderPath = Path.GetDirectoryName(file.Path);
            var filename = file.Name + ".copy";
            var dstPath = Path.Combine(parentFolderPath, filename);
            try
            {
                ServiceLocator.GetService<IFileManagerHelper>().Copy(file.Path, dstPath, true);
                //Nessesary to get refreshed IFile instance;
                return await (await FileSystem.Current.GetFolderFromPathAsync(parentFolderPath))
                    .GetFileAsync(filename);
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
                return null;
            }
        }

        /// <summary>
        /// Check whether file already exists or no
        /// </summary>
        /// <returns>The file exist.</returns>
        /// <param name="fileName">File name.</param>
        public static async Task<bool> IsFileExistAsync(string fileName)
        {
            // Only a file counts, so a folder with that name gives false. Errors reach the caller.
            var result = await (await GetRootFolderAsync()).CheckExistsAsync(fileName);
            if (result == ExistenceCheckResult.FileExists)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Regenerates the file async.
        /// </summary>
        /// <returns>The file async.</returns>
        public static async Task<IFile> RegenerateFileAsync(IFolder folder, string fileFullName)
        {
            // ReplaceExisting leaves an empty file in place of any existing one with that name.
            return await folder.CreateFileAsync(fileFullName, CreationCollisionOption.ReplaceExisting);
        }

        /// <summary>
        /// Gets file by path
        /// </summary>
        /// <returns>The file async.</returns>
        /// <param name="path">Path.</param>
        public static async Task<IFile> GetFileAsync(string path)
        {
            try
            {
                IFile file = await (await GetRootFolderAsync()).GetFileAsync(path);
                return file;
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
                return null;
            }
        }

        /// <summary>
        /// Creates the file async.
        /// </summary>
        /// <returns>The file async.</returns>
        /// <param name="filePathWithExtension">File path with extension.</param>
        public static async Task<IFile> CreateFileAsync(string filePathWithExtension)
        {
            // The path is relative to the device root. An existing file there is replaced by an
            // empty one, and any failure gives null.
            var fileWithExtension = filePathWithExtension;
            try
            {
                var folder = await GetRootFolderAsync();
                IFile file = await folder.CreateFileAsync(fileWithExtension, CreationCollisionOption.ReplaceExisting);             

                return file;
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
                return null;
            }
        }

        /// <summary>
        /// Creates the file async.
        /// </summary>
        /// <returns>The file async.</returns>
        public static async Task<IFile> CreateFileAsync(string filePath, string extension)
        {
            // The extension is appended as given, so it needs its dot: ("report", ".pdf") gives
            // "report.pdf".
            var fileWithExtension = filePath + extension;
            try
            {
                var folder = await GetRootFolderAsync();
                IFile file = await folder.CreateFileAsync(fileWithExtension, CreationCollisionOption.ReplaceExisting);

                return file;
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
                return null;
            }
        }

        public static async Task<IBitmap> GetImageBitmapFromPathAsync(string path)
        {
            using (var file = await (await FileSystem.Current.GetFileFromPathAsync(path)).OpenAsync(FileAccess.Read))
            {
                return await BitmapLoader.Current.Load(file, null, null);
            }
        }

        /// <summary>
        /// Create and open SmartRock directory
        /// </summary>
        /// <returns>The and open smart rock async.</returns>
        static async Task<IFolder> CreateAndOpenSmartRockRootAsync()
        {
            // Once cached, this folder is returned even if it was later removed from disk.
            if (_smartRockRootFolder != null)
            {
                return _smartRockRootFolder;
            }
            try
            {
                var root = await GetRootFolderAsync();
                // An empty name puts the images and reports folders directly in the device root.
                string rootName = PropertyGenerator.GetSmartRockRootDirectoryName();
                if (rootName != string.Empty)
                {
                    _smartRockRootFolder = await root.CreateFolderAsync(rootName, CreationCollisionOption.OpenIfExists);
                }
                else
                {
                    _smartRockRootFolder = root;
                }
                return _smartRockRootFolder;
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
                return null;
            }
        }

        /// <summary>
        /// Create directory in smartrock root folder
        /// </summary>
        /// <returns>The and open directory in smart rock root async.</returns>
        /// <param name="directoryName">Directory name.</param>
        public static async Task<IFolder> CreateAndOpenDirectoryInSmartRockRootAsync(string directoryName)
        {
            try
            {
                // A null app root throws in the call below and comes back as null.
                var smartRockRoot = await CreateAndOpenSmartRockRootAsync();
                return await smartRockRoot.CreateFolderAsync(directoryName, CreationCollisionOption.OpenIfExists);
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
                return null;
            }
        }

        #region Image

        public static async Task<IFolder> GetSmartRockImageFolderAsync()
        {
            // Opens the images folder under the app root, creating it if needed. Gives null if it
            // cannot.
            return _smartRockImageFolder ?? await CreateAndOpenDirectoryInSmartRockRootAsync("images");
        }
        #endregion

        #region report

        public static async Task<IFolder> GetSmartRockReportFolderAsync()
        {
            // Opens the reports folder under the app root, creating it if needed. Gives null if it
            // cannot.
            return _smartRockReportFolder ?? await CreateAndOpenDirectoryInSmartRockRootAsync("reports");
        }

        #endregion

        /// <summary>
        /// Save image in Stream format
        /// </summary>
        /// <returns>The image to smart rock async.</returns>
        /// <param name="imageStream">Image stream.</param>
        /// <param name="imageName">Image name.</param>
        public static async Task<IFile> SaveImageToSmartRockAsync(Stream imageStream, string imageName)
        {
            try
            {
                // ReplaceExisting means saving under an existing name overwrites the earlier
                // image.
                var image = await (await GetSmartRockImageFolderAsync()).CreateFileAsync(imageName, CreationCollisionOption.ReplaceExisting);
                using (var stream = await image.OpenAsync(FileAccess.ReadAndWrite))
                {
                    // Copies from the source stream's current position, so a stream that has
                    // already been read must be rewound first. The source stream is not disposed
                    // here; the caller keeps it.
                    imageStream.CopyTo(stream);
                }

                return image;
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
                return null;
            }
        }

        /// <summary>
        /// Save image in byte[] format
        /// </summary>
        /// <returns>The image to smart rock async.</returns>
        /// <param name="image">Image.</param>
        /// <param name="imageName">Image name.</param>
        public static async Task<IFile> SaveImageToSmartRockAsync(byte[] image, string imageName)
        {
            try
            {
                var file = await (await GetSmartRockImageFolderAsync()).CreateFileAsync(imageName, CreationCollisionOption.ReplaceExisting);
                using (var stream = await file.OpenAsync(FileAccess.ReadAndWrite))
                {
                    // A null array throws here, and the method returns null.
                    stream.Write(image, 0, image.Length);
                }

                return file;
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
                return null;
            }
        }

        /// <summary>
        /// Delete Image with selected name
        /// </summary>
        /// <returns>The image from smart rock async.</returns>
        /// <param name="name">Name.</param>
        public static async Task<bool> DeleteImageFromSmartRockAsync(string name)
        {
            try
            {
                // A missing file throws in GetFileAsync and is reported as false.
                var imageFile = await (await GetSmartRockImageFolderAsync()).GetFileAsync(name);
                await imageFile.DeleteAsync();

                return true;
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
                return false;
            }
        }

        /// <summary>
        /// Gets the image stream from smart rock async.
        /// </summary>
        /// <returns>The image stream from smart rock async.</returns>
        /// <param name="name">Name.</param>
        public static async Task<Stream> GetImageStreamFromSmartRockAsync(string name)
        {
            try
            {
                var imageFile = await (await GetSmartRockImageFolderAsync()).GetFileAsync(name);
                // The caller owns the returned open stream and must dispose it.
                return await imageFile.OpenAsync(FileAccess.Read);
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
                return null;
            }
        }

        /// <summary>
        /// Gets image imagesource with selected name
        /// </summary>
        /// <returns>The image source from smart rock async.</returns>
        /// <param name="name">Name.</param>
        public static async Task<ImageSource> GetImageSourceFromSmartRockAsync(string name)
        {
            try
            {
                var imageFile = await (await GetSmartRockImageFolderAsync()).GetFileAsync(name);
                // The stream stays open for the ImageSource's first read and is not disposed here;
                // later reads open the file again.
                var stream = await imageFile.OpenAsync(FileAccess.Read);
                var imageStream = stream;
                return ImageSource.FromStream(() =>
                {
                    var current = imageStream ?? imageFile.OpenAsync(FileAccess.Read).Result;
                    imageStream = null;
                    return current;
                });
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
                return null;
            }
        }

        /// <summary>
        /// Gets the image byte from smart rock async.
        /// </summary>
        /// <returns>The image byte from smart rock async.</returns>
        /// <param name="imageName">Image name.</param>
        public static async Task<byte[]> GetImageByteFromSmartRockAsync(string imageName)
        {
            try
            {
                var imageFile = await (await GetSmartRockImageFolderAsync()).GetFileAsync(imageName);
                using (var stream = await imageFile.OpenAsync(FileAccess.ReadAndWrite))
                {
                    long length = stream.Length;
                    // The buffer is sized from the file length; the int cast below limits this to
                    // files under 2 GB.
                    byte[] imageBuffer = new byte[length];
                    stream.Read(imageBuffer, 0, (int)length);
                    return imageBuffer;
                }
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
            }
            // Reached only after an exception has been logged.
            return null;
        }

        /// <summary>
        /// Check whether image file is exist or not
        /// </summary>
        /// <returns>The image exist in smart rock async.</returns>
        /// <param name="fileName">File name.</param>
        public static async Task<bool> IsImageExistInSmartRockAsync(string fileName)
        {
            // There is no catch here, so a null images folder throws to the caller.
            var imageFolder = await GetSmartRockImageFolderAsync();
            var result = await imageFolder.CheckExistsAsync(fileName);
            if (result == ExistenceCheckResult.FileExists)
            {
                return true;
            }

            return false;
        }
    }
}
