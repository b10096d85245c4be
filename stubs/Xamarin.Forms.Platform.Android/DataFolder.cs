// Stand-in for the Android host's data folder, as the Xamarin.Forms platform stand-in sees it:
// APP_DATA_DIR if set, else "data" under the current directory (the rule of the Mono.Android and
// Xamarin.Essentials stand-ins).
using System.IO;

namespace Xamarin.Forms.Platform.Android
{
    static class DataFolder
    {
        internal static string Path
        {
            get
            {
                var dir = System.Environment.GetEnvironmentVariable("APP_DATA_DIR");
                if (string.IsNullOrEmpty(dir)) dir = System.IO.Path.Combine(Directory.GetCurrentDirectory(), "data");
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
