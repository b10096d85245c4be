using System.Collections.Generic;

namespace Core.Utility.Services
{
    /// <summary>
    /// Key/value preferences of the app. Save and Remove may be buffered until Commit. Reads of a
    /// missing key return null, false, 0 or an empty list.
    /// </summary>
    public interface ILocalStorage
    {
        void Save(string key, object myValue);

        void Remove(string key);

        void Commit();

        string GetString(string key);

        bool GetBool(string key);

        int GetInt(string key);

        bool Contains(string key);

        List<int> GetListIntFromPreferences(string pref_name);
    }
}
