// Stand-in for Mono.Android's Android.Content.Intent, IntentFilter, ComponentName and the flags
// enums (plain data; ActivityThread acts on them).
using System;
using System.Collections.Generic;
using Android.OS;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        SingleTop = 0x20000000,
        NewTask = 0x10000000,
        ClearTop = 0x04000000,
    }

    public enum FileCreationMode
    {
        Private = 0,
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionBatteryChanged = "android.intent.action.BATTERY_CHANGED";
        public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";

        Bundle extras;

        public Intent() { }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Context packageContext, Type type)
        {
            Component = new ComponentName(packageContext, Java.Lang.Class.FromType(type));
        }

        public Intent(Intent o)
        {
            Action = o.Action;
            Data = o.Data;
            Component = o.Component;
            Flags = o.Flags;
            foreach (var c in o.Categories) Categories.Add(c);
            if (o.extras != null) extras = new Bundle(o.extras);
        }

        public string Action { get; set; }

        public Android.Net.Uri Data { get; set; }

        public string DataString => Data?.ToString();

        public ComponentName Component { get; set; }

        public ActivityFlags Flags { get; set; }

        public ICollection<string> Categories { get; } = new List<string>();

        public Bundle Extras => extras == null ? null : new Bundle(extras);

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        public Intent AddCategory(string category)
        {
            if (!Categories.Contains(category)) Categories.Add(category);
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        Bundle Writable => extras ??= new Bundle();

        public Intent PutExtra(string name, string value) { Writable.PutString(name, value); return this; }
        public Intent PutExtra(string name, int value) { Writable.PutInt(name, value); return this; }
        public Intent PutExtra(string name, long value) { Writable.PutLong(name, value); return this; }

        public Intent PutExtras(Bundle extras)
        {
            Writable.PutAll(extras);
            return this;
        }

        public string GetStringExtra(string name) => extras?.GetString(name);

        public int GetIntExtra(string name, int defaultValue) => extras == null ? defaultValue : extras.GetInt(name, defaultValue);

        public long GetLongExtra(string name, long defaultValue) => extras == null ? defaultValue : extras.GetLong(name, defaultValue);

        /// <summary>
        /// Android's Intent.toString writes the component as package and class and also lists
        /// categories and flags; here cmp= shows only ClassName, and categories and flags are left
        /// out.
        /// </summary>
        public override string ToString()
            => "Intent { " + (Action != null ? "act=" + Action + " " : "") + (Data != null ? "dat=" + Data + " " : "")
               + (Component != null ? "cmp=" + Component.ClassName + " " : "") + "}";
    }

    public class IntentFilter : Java.Lang.Object
    {
        readonly List<string> actions = new List<string>();

        public IntentFilter() { }

        public IntentFilter(string action)
        {
            AddAction(action);
        }

        public void AddAction(string action)
        {
            if (!actions.Contains(action)) actions.Add(action);
        }

        public bool HasAction(string action) => actions.Contains(action);

        public int CountActions() => actions.Count;
    }

    public sealed class ComponentName : Java.Lang.Object
    {
        /// <summary>
        /// Null package or class names are stored as given, while Android's ComponentName throws
        /// NullPointerException for either.
        /// </summary>
        public ComponentName(string pkg, string cls)
        {
            PackageName = pkg;
            ClassName = cls;
        }

        /// <summary>
        /// A null context gives a null PackageName here, while Android's constructor calls
        /// getPackageName on it and throws NullPointerException.
        /// </summary>
        public ComponentName(Context pkg, Java.Lang.Class cls)
        {
            PackageName = pkg?.PackageName;
            ClassName = cls.Name;
            Type = cls.Type;
        }

        public string PackageName { get; }

        public string ClassName { get; }

        internal Type Type { get; }

        public override bool Equals(object obj)
            => obj is ComponentName other && other.PackageName == PackageName && other.ClassName == ClassName;

        public override int GetHashCode() => (ClassName ?? "").GetHashCode();
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }
}
