/*
 * An in-memory ILocalStorage. Its values live in a static dictionary, so every instance sees the
 * same data for the life of the process. Commit does nothing, since nothing is persisted. Missing
 * keys read as false, 0, null or an empty list.
 */
using System.Collections.Generic;

namespace Core.Utility
{
    public class LocalStorageMock : Services.ILocalStorage
    {
        static Dictionary<string, object> _mockApplicationProperties = new Dictionary<string, object>();

        public void Commit()
        {

        }

        public bool GetBool(string key)
        {
            var value = Get(key);
            // A value that is not a boxed bool throws InvalidCastException. Only a missing key or
            // a stored null gives false.
            return value != null && (bool)value;
        }

        public int GetInt(string key)
        {
            var value = Get(key);
            // Unboxing needs an exact int. A stored long or string throws instead of converting.
            if (value != null) return (int)value;
            return 0;
        }

        public string GetString(string key)
        {
            // With "as", a non-string value such as an int reads as null rather than throwing.
            return Get(key) as string;
        }

        public void Remove(string key)
        {
            _mockApplicationProperties.Remove(key);
        }

        public void Save(string key, object myValue)
        {
            _mockApplicationProperties[key] = myValue;
        }

        static object Get(string key)
        {
            // Reads take the shared LocalStorageLocker. Save, Remove and Contains touch the
            // dictionary without it.
            lock (ThreadResourceManager.LocalStorageLocker)
            {
                if (_mockApplicationProperties.ContainsKey(key))
                    return _mockApplicationProperties[key];
                return null;
            }
        }

        public bool Contains(string key)
        {
            return _mockApplicationProperties.ContainsKey(key);
        }

        public List<int> GetListIntFromPreferences(string pref_name)
        {
            var list = Get(pref_name);
            // The stored list itself is returned, so changes the caller makes to it show up in
            // later reads.
            if (list != null) return (List<int>)list;
            return new List<int>();
        }
    }
}
