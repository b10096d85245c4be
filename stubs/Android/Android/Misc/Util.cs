// Stand-in for Mono.Android's Android.Util types the app uses.
using System.Collections.Generic;

namespace Android.Util
{
    public class AndroidException : Java.Lang.Exception
    {
        public AndroidException() { }
        public AndroidException(string message) : base(message) { }
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; }
        public int DensityDpi { get; set; }
        public int HeightPixels { get; set; }
        public float ScaledDensity { get; set; }
        public int WidthPixels { get; set; }
    }

    public class TypedValue : Java.Lang.Object
    {
        public const int TypeReference = 1;

        public int Data { get; set; }
        public int ResourceId { get; set; }
        public int Type { get; set; }
    }

    // Keys kept in ascending order, as Android's SparseArray does.
    public class SparseArray : Java.Lang.Object
    {
        readonly SortedList<int, Java.Lang.Object> items = new SortedList<int, Java.Lang.Object>();

        public void Put(int key, Java.Lang.Object value) => items[key] = value;

        public void Append(int key, Java.Lang.Object value) => items[key] = value;

        public Java.Lang.Object Get(int key) => items.TryGetValue(key, out var v) ? v : null;

        public int Size() => items.Count;

        public int KeyAt(int index) => items.Keys[index];

        public Java.Lang.Object ValueAt(int index) => items.Values[index];
    }
}
