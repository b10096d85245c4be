/*
 * Stores simple values in a private shared-preferences file. Reads go straight to the preferences,
 * while writes and removals queue on one editor made in the constructor and are kept only when
 * Commit applies them. Int, string, bool and lists of int are supported, the lists stored as JSON.
 */
using Android.App;
using Android.Content;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Speech.Tts;
using Android.Text;
using Android.Views;
using Android.Widget;
using Core.Utility;
using Core.Utility.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace SharedCode.Utility.Services
{
    public class LocalStorage : ILocalStorage
    {
        ISharedPreferences storage;
        /// <summary>
        /// Shared by all writes; changes waiting on it are not seen through storage until Commit.
        /// </summary>
        ISharedPreferencesEditor storageEditor;

        public LocalStorage()
        {

            storage = Application.Context.GetSharedPreferences("Lannelor", FileCreationMode.Private);
            storageEditor = storage.Edit();
        }

        public void Commit()
        {
            // Apply updates the in-memory preferences at once and writes to disk in the
            // background.
            storageEditor.Apply();
        }

        public bool GetBool(string key)
        {
            return storage.GetBoolean(key, false);
        }

        public int GetInt(string key)
        {
            return storage.GetInt(key, 0);
        }

        public string GetString(string key)
        {
            return storage.GetString(key, (String)null);
        }

        /// <summary>
        /// A missing key, or JSON that turns into null, gives an empty list, so callers never get
        /// null; a stored value of "[3,5]" gives 3 and 5.
        /// </summary>
        public List<int> GetListIntFromPreferences(string pref_name)
        {
            var json = storage.GetString(pref_name, (String)null);
            if (json == null)
            {
                return new List<int>();
            }

            var res = JsonConvert.DeserializeObject<List<int>>(json);
            if (res == null)
            {
                return new List<int>();
            }
            return res;
        }

        public bool Contains(string key)
        {
            return storage.Contains(key);
        }

        public void Remove(string key)
        {
            storageEditor.Remove(key);
        }

        /// <summary>
        /// Null removes the key; a value of any type not checked below is ignored without an error.
        /// </summary>
        public void Save(string key, object myValue)
        {
            if (myValue == null)
            {
                this.Remove(key);
                return;
            }

            if (myValue is Int32)
            {
                storageEditor.PutInt(key, (int)myValue);
                return;
            }

            if (myValue is String)
            {
                storageEditor.PutString(key, (String)myValue);
                return;
            }

            if (myValue is bool)
            {
                storageEditor.PutBoolean(key, (bool)myValue);
                return;
            }

            if (myValue is List<int>)
            {
                var json = JsonConvert.SerializeObject(myValue);
                storageEditor.PutString(key, json);
                return;
            }
        }
    }
}
