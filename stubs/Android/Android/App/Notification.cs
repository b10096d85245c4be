// Stand-in for Mono.Android's notifications: NotificationManager keeps the channels and the
// notifications on show (GetActiveNotifications), and PendingIntent performs its intent on Send.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;

namespace Android.App
{
    public class Notification : Java.Lang.Object
    {
        public const string ExtraText = "android.text";
        public const string ExtraTitle = "android.title";

        public string ChannelId { get; internal set; }
        public long When { get; set; }
        public int Icon { get; set; }
        public int Color { get; set; }
        public PendingIntent ContentIntent { get; set; }
        public NotificationFlags Flags { get; set; }
        public Bundle Extras { get; set; } = new Bundle();
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }
        public string Name { get; set; }
        public NotificationImportance Importance { get; set; }
        public string Description { get; set; }
    }

    public class NotificationManager : Java.Lang.Object
    {
        readonly Dictionary<string, NotificationChannel> channels = new Dictionary<string, NotificationChannel>();
        readonly Dictionary<int, Android.Service.Notification.StatusBarNotification> active
            = new Dictionary<int, Android.Service.Notification.StatusBarNotification>();

        // Creating a channel that exists keeps its importance and takes the new name and description.
        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (channels)
            {
                if (channels.TryGetValue(channel.Id, out var existing))
                {
                    existing.Name = channel.Name;
                    existing.Description = channel.Description;
                }
                else channels[channel.Id] = channel;
            }
        }

        /// <summary>
        /// The notification is stored whatever its channel id, even one never created, while
        /// Android 8 and later does not post a notification whose channel does not exist.
        /// </summary>
        public void Notify(int id, Notification notification)
        {
            lock (active)
                active[id] = new Android.Service.Notification.StatusBarNotification(id, notification, Java.Lang.JavaSystem.CurrentTimeMillis());
        }

        public void Cancel(int id)
        {
            lock (active) active.Remove(id);
        }

        public Android.Service.Notification.StatusBarNotification[] GetActiveNotifications()
        {
            lock (active) return active.Values.OrderBy(n => n.PostTime).ToArray();
        }
    }

    public sealed class PendingIntent : Java.Lang.Object
    {
        enum Kind { Activity, Service }

        static readonly List<PendingIntent> existing = new List<PendingIntent>();

        readonly Kind kind;
        readonly int requestCode;

        PendingIntent(Kind kind, int requestCode, Intent intent)
        {
            this.kind = kind;
            this.requestCode = requestCode;
            Intent = intent;
        }

        internal Intent Intent { get; private set; }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
            => Get(Kind.Activity, requestCode, intent, flags);

        public static PendingIntent GetService(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
            => Get(Kind.Service, requestCode, intent, flags);

        // Intents that differ only in their extras are the same PendingIntent; UpdateCurrent puts
        // the new extras into it.
        static PendingIntent Get(Kind kind, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            lock (existing)
            {
                // Only action, component and data are matched here, while Android's
                // Intent.filterEquals also compares type, categories, package and identifier, so
                // intents that differ only there share one PendingIntent here but not on Android.
                var match = existing.FirstOrDefault(p => p.kind == kind && p.requestCode == requestCode
                    && p.Intent.Action == intent.Action && Equals(p.Intent.Component, intent.Component)
                    && p.Intent.DataString == intent.DataString);
                // OneShot, Mutable and Immutable are never read here, while on Android a OneShot
                // intent can be sent only once and Android 12 and later throws for apps targeting
                // it when neither Mutable nor Immutable is given.
                if (match != null && !flags.HasFlag(PendingIntentFlags.CancelCurrent))
                {
                    if (flags.HasFlag(PendingIntentFlags.UpdateCurrent)) match.Intent = new Intent(intent);
                    return match;
                }
                if (match != null) existing.Remove(match);
                if (flags.HasFlag(PendingIntentFlags.NoCreate)) return null;
                var created = new PendingIntent(kind, requestCode, new Intent(intent));
                existing.Add(created);
                return created;
            }
        }

        // What a tap on a notification does.
        public void Send()
        {
            var context = Application.Context;
            var intent = new Intent(Intent);
            switch (kind)
            {
                case Kind.Activity: context.StartActivity(intent.AddFlags(ActivityFlags.NewTask)); break;
                case Kind.Service: context.StartService(intent); break;
            }
        }
    }
}

namespace Android.Service.Notification
{
    public class StatusBarNotification : Java.Lang.Object
    {
        internal StatusBarNotification(int id, Android.App.Notification notification, long postTime)
        {
            Id = id;
            Notification = notification;
            PostTime = postTime;
        }

        public int Id { get; }
        public Android.App.Notification Notification { get; }
        public long PostTime { get; }
    }
}
