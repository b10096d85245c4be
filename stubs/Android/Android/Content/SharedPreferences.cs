// Stand-in for Mono.Android's ISharedPreferences: one file per name in the data folder
// (shared_prefs/NAME.xml, in Android's own XML layout), loaded once and kept in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Android.Content
{
    public interface ISharedPreferences : IDisposable
    {
        bool Contains(string key);
        ISharedPreferencesEditor Edit();
        bool GetBoolean(string key, bool defValue);
        int GetInt(string key, int defValue);
        string GetString(string key, string defValue);
    }

    public interface ISharedPreferencesEditor : IDisposable
    {
        void Apply();
        bool Commit();
        ISharedPreferencesEditor Clear();
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor Remove(string key);
    }

    sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferences> open = new Dictionary<string, SharedPreferences>();

        readonly string path;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        SharedPreferences(string path)
        {
            this.path = path;
            if (!File.Exists(path)) return;
            foreach (var element in XDocument.Load(path).Root.Elements())
            {
                var key = (string)element.Attribute("name");
                var value = (string)element.Attribute("value");
                // Only string, int and boolean entries load. Android's file format also has long,
                // float and set entries, which are skipped here.
                switch (element.Name.LocalName)
                {
                    case "string": values[key] = element.Value; break;
                    case "int": values[key] = int.Parse(value, CultureInfo.InvariantCulture); break;
                    case "boolean": values[key] = bool.Parse(value); break;
                }
            }
        }

        // The same name gives the same instance for the whole process, as on Android.
        internal static SharedPreferences Open(string name)
        {
            lock (open)
            {
                if (!open.TryGetValue(name, out var prefs))
                {
                    var file = Path.Combine(Android.Runtime.DataFolder.Sub("shared_prefs"), name + ".xml");
                    open[name] = prefs = new SharedPreferences(file);
                }
                return prefs;
            }
        }

        public bool Contains(string key)
        {
            lock (values) return values.ContainsKey(key);
        }

        public ISharedPreferencesEditor Edit() => new Editor(this);

        public bool GetBoolean(string key, bool defValue) => Get(key, defValue);

        public int GetInt(string key, int defValue) => Get(key, defValue);

        public string GetString(string key, string defValue) => Get(key, defValue);

        T Get<T>(string key, T defValue)
        {
            lock (values)
            {
                if (!values.TryGetValue(key, out var value)) return defValue;
                if (value is T typed) return typed;
                throw new InvalidCastException($"The stored value of '{key}' is a {value.GetType().Name}, not a {typeof(T).Name}.");
            }
        }

        void Write(bool clear, IDictionary<string, object> changes)
        {
            lock (values)
            {
                if (clear) values.Clear();
                foreach (var change in changes)
                {
                    if (change.Value == null) values.Remove(change.Key);
                    else values[change.Key] = change.Value;
                }
                var map = new XElement("map", values.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Value switch
                {
                    string s => new XElement("string", new XAttribute("name", p.Key), s),
                    int i => new XElement("int", new XAttribute("name", p.Key), new XAttribute("value", i.ToString(CultureInfo.InvariantCulture))),
                    bool b => new XElement("boolean", new XAttribute("name", p.Key), new XAttribute("value", b ? "true" : "false")),
                    _ => null,
                }));
                var temp = path + ".tmp";
                new XDocument(new XDeclaration("1.0", "utf-8", "yes"), map).Save(temp);
                File.Move(temp, path, true);
            }
        }

        // Changes are staged here and reach the store (memory and file) on Apply or Commit.
        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences owner;
            readonly Dictionary<string, object> changes = new Dictionary<string, object>();
            bool clear;

            public Editor(SharedPreferences owner) { this.owner = owner; }

            /// <summary>
            /// This writes the file before returning, just as Commit does. Android's apply updates
            /// memory at once but writes to disk in the background.
            /// </summary>
            public void Apply() => Commit();

            /// <summary>
            /// This always returns true. Android's commit reports a failed disk write as false,
            /// while here an I/O error from saving or moving the file throws out of Write.
            /// </summary>
            public bool Commit()
            {
                lock (changes)
                {
                    owner.Write(clear, changes);
                    changes.Clear();
                    clear = false;
                }
                return true;
            }

            public ISharedPreferencesEditor Clear()
            {
                lock (changes) clear = true;
                return this;
            }

            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);

            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);

            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);

            public ISharedPreferencesEditor Remove(string key) => Put(key, null);

            ISharedPreferencesEditor Put(string key, object value)
            {
                lock (changes) changes[key] = value;
                return this;
            }
        }
    }
}
