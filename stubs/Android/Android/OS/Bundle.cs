// Stand-in for Mono.Android's Android.OS.Bundle: a string-keyed map of values.
using System.Collections.Generic;

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Bundle() { }

        public Bundle(Bundle b)
        {
            if (b != null) PutAll(b);
        }

        /// <summary>
        /// Android's keySet is a live view of the map, but this returns a copy, so later puts and
        /// removals do not show in it.
        /// </summary>
        public ICollection<string> KeySet() => new List<string>(values.Keys);

        public bool ContainsKey(string key) => values.ContainsKey(key);

        // Get returns the stored value as it is (strings, ints, longs).
        public object Get(string key) => values.TryGetValue(key, out var v) ? v : null;

        public void PutAll(Bundle bundle)
        {
            foreach (var pair in bundle.values) values[pair.Key] = pair.Value;
        }

        public void PutString(string key, string value) => values[key] = value;
        public void PutInt(string key, int value) => values[key] = value;
        public void PutLong(string key, long value) => values[key] = value;

        public string GetString(string key) => Get(key) as string;
        public int GetInt(string key, int defaultValue = 0) => Get(key) is int i ? i : defaultValue;
        /// <summary>
        /// An int stored under the key is widened here, so PutInt(k, 5) then GetLong(k) gives 5;
        /// Android's getLong gives the default for an Integer value.
        /// </summary>
        public long GetLong(string key, long defaultValue = 0)
            => Get(key) switch { long l => l, int i => i, _ => defaultValue };
    }
}
