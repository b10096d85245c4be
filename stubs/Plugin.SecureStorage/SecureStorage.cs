// Stand-in for the Plugin.SecureStorage package: CrossSecureStorage.Current keeps its values in
// securestorage.json of the host's data folder, so they survive a restart.
using Plugin.SecureStorage.Abstractions;
using Xamarin.Essentials;

namespace Plugin.SecureStorage.Abstractions
{
    public interface ISecureStorage
    {
        /// <summary>The stored value, or defaultValue when the key has none.</summary>
        string GetValue(string key, string defaultValue = null);

        bool SetValue(string key, string value);
    }
}

namespace Plugin.SecureStorage
{
    public static class CrossSecureStorage
    {
        public static ISecureStorage Current { get; } = new FileSecureStorage();
    }

    class FileSecureStorage : ISecureStorage
    {
        const string FileName = "securestorage.json";

        public string GetValue(string key, string defaultValue = null)
        {
            return DataFiles.Get(FileName, key) ?? defaultValue;
        }

        public bool SetValue(string key, string value)
        {
            DataFiles.Set(FileName, key, value);
            return true;
        }
    }
}
