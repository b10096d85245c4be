using System.Collections.Generic;
using Xamarin.Essentials;

namespace Core.Utility
{
    /// <summary>
    /// Handle Preference Saving
    /// </summary>
    public class LocalStorage
    {
        /// <summary>
        /// Save a preference with a key
        /// </summary>
        /// <param name="key">Key String</param>
        /// <param name="myValue">Value object</param>
        public static void Save(string key, object myValue)
        {
            // Save and Remove hold ThreadResourceManager.LocalStorageLocker so writes from
            // different threads don't interleave. The reads and Commit in this class do not take
            // the lock. Each call looks up ILocalStorage again through ServiceLocator; when none
            // is registered, writes do nothing and reads return null, false, 0 or an empty list.
            lock (ThreadResourceManager.LocalStorageLocker)
            {
               var storage = ServiceLocator.GetService<Services.ILocalStorage>();
               storage?.Save(key, myValue);
            }
        }

        /// <summary>
        /// Removed an existing preference
        /// </summary>
        /// <param name="key">Key String</param>
        public static void Remove(string key)
        {
            lock (ThreadResourceManager.LocalStorageLocker)
            {
                var storage = ServiceLocator.GetService<Services.ILocalStorage>();
                storage?.Remove(key);
            }
        }

        /// <summary>
        /// Commits the preference changed to the phones settings
        /// </summary>
        public static void Commit()
        {
            var storage = ServiceLocator.GetService<Services.ILocalStorage>();
            storage?.Commit();
        }

        /// <summary>
        /// Retrieve a string value from the preference
        /// </summary>
        /// <param name="key">The key to the setting</param>
        /// <returns>Returns a preference of type string</returns>
        public static string GetString(string key)
        {
            var storage = ServiceLocator.GetService<Services.ILocalStorage>();
            return storage?.GetString(key);
        }

        /// <summary>
        /// Retrieve a bool value from the preference
        /// </summary>
        /// <param name="key">The key to the setting</param>
        /// <returns>Returns a preference of type bool</returns>
        public static bool GetBool(string key)
        {
            var storage = ServiceLocator.GetService<Services.ILocalStorage>();
            // False is returned both for a stored false and for a missing key or missing storage;
            // use Contains to tell them apart. GetInt likewise returns 0 in both cases.
            return storage?.GetBool(key) ?? false;
        }

        /// <summary>
        /// Returns true of key exists
        /// </summary>
        /// <param name="key">The key to validate</param>
        /// <returns>value</returns>
        public static bool Contains(string key)
        {
            var storage = ServiceLocator.GetService<Services.ILocalStorage>();
            return storage?.Contains(key) ?? false;
        }

        /// <summary>
        /// Retrive an int value from the preference
        /// </summary>
        /// <param name="key">The key to the setting</param>
        /// <returns>Stored preference int value</returns>
        public static int GetInt(string key)
        {
            var storage = ServiceLocator.GetService<Services.ILocalStorage>();
            return storage?.GetInt(key) ?? 0;
        }

        public static List<int> GetListIntFromPreferences(string key)
        {
            var storage = ServiceLocator.GetService<Services.ILocalStorage>();
            // A fresh empty list is returned on a miss, so changing it does not alter any stored
            // preference.
            return storage?.GetListIntFromPreferences(key) ?? new List<int>();
        }

        public static object GetValueFromPreviousStorage(string key)
        {
            // This reads Xamarin.Forms Application.Current.Properties directly, bypassing
            // ILocalStorage. It requires Application.Current to be set, otherwise the access
            // throws NullReferenceException.
            if (Xamarin.Forms.Application.Current.Properties.ContainsKey(key))
                return Xamarin.Forms.Application.Current.Properties[key];

            return null;
        }
    }
}
