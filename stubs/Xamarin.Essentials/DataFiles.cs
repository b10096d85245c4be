// Stand-in for the Xamarin.Essentials package: small JSON files of named values in the data folder,
// shared with the other stand-ins of this host (secure storage, permissions, push token...).
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.Json;

[assembly: InternalsVisibleTo("Plugin.Permissions")]
[assembly: InternalsVisibleTo("Plugin.SecureStorage")]
[assembly: InternalsVisibleTo("Plugin.Geolocator")]
[assembly: InternalsVisibleTo("Plugin.FirebasePushNotification")]
[assembly: InternalsVisibleTo("Microsoft.AppCenter")]

namespace Xamarin.Essentials
{
    /// <summary>
    /// Reads and writes a flat string-to-string JSON object kept in a file of the data folder.
    /// Every call goes to the file, so an edit made by hand is seen at once.
    /// </summary>
    internal static class DataFiles
    {
        static readonly object Gate = new object();

        public static string PathOf(string fileName)
        {
            return Path.Combine(FileSystem.AppDataDirectory, fileName);
        }

        public static Dictionary<string, string> Read(string fileName)
        {
            lock (Gate)
            {
                var path = PathOf(fileName);
                if (!File.Exists(path))
                {
                    return new Dictionary<string, string>();
                }

                var text = File.ReadAllText(path);
                if (string.IsNullOrWhiteSpace(text))
                {
                    return new Dictionary<string, string>();
                }

                // Values written by hand may be numbers or booleans; they are kept as their JSON text.
                var values = new Dictionary<string, string>();
                foreach (var pair in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(text))
                {
                    values[pair.Key] = pair.Value.ValueKind == JsonValueKind.String ? pair.Value.GetString() : pair.Value.GetRawText();
                }

                return values;
            }
        }

        public static string Get(string fileName, string key)
        {
            return Read(fileName).TryGetValue(key, out var value) ? value : null;
        }

        public static void Set(string fileName, string key, string value)
        {
            lock (Gate)
            {
                var values = Read(fileName);
                if (value == null)
                {
                    values.Remove(key);
                }
                else
                {
                    values[key] = value;
                }

                var path = PathOf(fileName);
                var temp = path + ".tmp";
                File.WriteAllText(temp, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
                File.Move(temp, path, true);
            }
        }
    }
}
