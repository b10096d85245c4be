// Stand-in for the Xamarin.Essentials package: FileSystem.AppDataDirectory, the one data folder that
// every stand-in of this host keeps its files in.
using System;
using System.IO;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        /// <summary>
        /// The folder named by the environment variable APP_DATA_DIR, or else "data" under the
        /// current directory. It is created when missing.
        /// </summary>
        public static string AppDataDirectory
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("APP_DATA_DIR");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Directory.GetCurrentDirectory(), "data");
                }

                path = Path.GetFullPath(path);
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }
}
