// Stand-in for the Android host: where the headless device keeps its files (the data folder).
using System.IO;

namespace Android.Runtime
{
    internal static class DataFolder
    {
        // APP_DATA_DIR if set, else "data" under the current directory (the same rule as the
        // Xamarin.Essentials stand-in's FileSystem.AppDataDirectory).
        internal static string Path
        {
            get
            {
                var dir = System.Environment.GetEnvironmentVariable("APP_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = System.IO.Path.Combine(Directory.GetCurrentDirectory(), "data");
                dir = System.IO.Path.GetFullPath(dir);
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        internal static string Sub(string name)
        {
            var dir = System.IO.Path.Combine(Path, name);
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
