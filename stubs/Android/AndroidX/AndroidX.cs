// Stand-in for the AndroidX libraries the app uses (Fragment, AppCompat, Core) and Google's
// Material BottomSheet, on the headless Android host.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace AndroidX.Fragment.App
{
    public class FragmentActivity : Activity
    {
        FragmentManager fragments;

        public FragmentManager SupportFragmentManager => fragments ??= new FragmentManager(this);
    }

    public class FragmentManager : Java.Lang.Object
    {
        readonly Dictionary<string, Fragment> byTag = new Dictionary<string, Fragment>();

        internal FragmentManager(FragmentActivity activity) { Activity = activity; }

        internal FragmentActivity Activity { get; }

        public Fragment FindFragmentByTag(string tag) => tag != null && byTag.TryGetValue(tag, out var f) ? f : null;

        internal void Add(string tag, Fragment fragment)
        {
            if (tag != null) byTag[tag] = fragment;
        }

        internal void Remove(Fragment fragment)
        {
            if (fragment.Tag != null && byTag.TryGetValue(fragment.Tag, out var f) && f == fragment) byTag.Remove(fragment.Tag);
        }
    }

    public class Fragment : Java.Lang.Object
    {
        public FragmentActivity Activity { get; internal set; }

        public Context Context => Activity;

        public string Tag { get; internal set; }

        internal FragmentManager Manager { get; set; }
    }

    public class DialogFragment : Fragment
    {
        public Dialog Dialog { get; private set; }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);

        // Adds the fragment to the activity and shows the dialog it makes.
        public virtual void Show(FragmentManager manager, string tag)
        {
            // Here everything happens at once: when Show returns, FindFragmentByTag finds the
            // fragment and the dialog is showing, whereas AndroidX commits a fragment transaction
            // that runs later on the main thread.
            Manager = manager;
            Activity = manager.Activity;
            Tag = tag;
            manager.Add(tag, this);
            Dialog = OnCreateDialog(null);
            Dialog.DismissEvent += (s, e) => manager.Remove(this);
            Dialog.Show();
        }

        public virtual void Dismiss() => Dialog?.Dismiss();
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
    }

    public class AppCompatDialog : Dialog
    {
        public AppCompatDialog(Context context) : base(context) { }

        public AppCompatDialog(Context context, int theme) : base(context, theme) { }
    }

    public class AppCompatDialogFragment : AndroidX.Fragment.App.DialogFragment
    {
        public override Dialog OnCreateDialog(Bundle savedInstanceState) => new AppCompatDialog(Activity);
    }

    // Built as Android builds it: a title, a message, the custom view, then the buttons, each of
    // which runs its handler and closes the dialog.
    public class AlertDialog : AppCompatDialog
    {
        readonly Dictionary<int, Button> buttons = new Dictionary<int, Button>();

        AlertDialog(Context context, int theme) : base(context, theme) { }

        public Button GetButton(int whichButton) => buttons.TryGetValue(whichButton, out var b) ? b : null;

        public class Builder : Java.Lang.Object
        {
            readonly Context context;
            readonly int theme;
            readonly List<(DialogButtonType Which, string Text, EventHandler<DialogClickEventArgs> Handler)> buttons
                = new List<(DialogButtonType, string, EventHandler<DialogClickEventArgs>)>();
            string title, message;
            View view;
            bool cancelable = true;

            public Builder(Context context) : this(context, 0) { }

            public Builder(Context context, int themeResId)
            {
                this.context = context;
                theme = themeResId;
            }

            public Builder SetTitle(string title) { this.title = title; return this; }

            public Builder SetMessage(string message) { this.message = message; return this; }

            public Builder SetView(View view) { this.view = view; return this; }

            public Builder SetCancelable(bool cancelable) { this.cancelable = cancelable; return this; }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
                => SetButton(DialogButtonType.Positive, text, handler);

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
                => SetButton(DialogButtonType.Negative, text, handler);

            Builder SetButton(DialogButtonType which, string text, EventHandler<DialogClickEventArgs> handler)
            {
                buttons.RemoveAll(b => b.Which == which);
                buttons.Add((which, text, handler));
                return this;
            }

            public AlertDialog Create()
            {
                var dialog = new AlertDialog(context, theme);
                dialog.SetCancelable(cancelable);
                var root = new LinearLayout(context) { Orientation = Orientation.Vertical };
                if (!string.IsNullOrEmpty(title)) root.AddView(new TextView(context) { Text = title });
                if (!string.IsNullOrEmpty(message)) root.AddView(new TextView(context) { Text = message });
                if (view != null) root.AddView(view);
                if (buttons.Count > 0)
                {
                    var bar = new LinearLayout(context) { Orientation = Orientation.Horizontal };
                    foreach (var (which, text, handler) in buttons)
                    {
                        if (string.IsNullOrEmpty(text)) continue;
                        var button = new Button(context) { Text = text };
                        button.Click += (s, e) =>
                        {
                            handler?.Invoke(dialog, new DialogClickEventArgs(which));
                            dialog.Dismiss();
                        };
                        dialog.buttons[(int)which] = button;
                        bar.AddView(button);
                    }
                    root.AddView(bar);
                }
                dialog.SetContentView(root);
                return dialog;
            }

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class AppCompatButton : Android.Widget.Button
    {
        public AppCompatButton(Context context) : base(context) { }

        public bool SupportAllCaps { get; private set; } = true;

        public void SetSupportAllCaps(bool allCaps)
        {
            SupportAllCaps = allCaps;
            SetAllCaps(allCaps);
        }
    }
}

namespace AndroidX.Core.App
{
    public class NotificationCompat : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            readonly Notification notification = new Notification();

            public Builder(Context context, string channelId)
            {
                notification.ChannelId = channelId;
                notification.When = Java.Lang.JavaSystem.CurrentTimeMillis();
            }

            public Builder SetContentTitle(string title) { notification.Extras.PutString(Notification.ExtraTitle, title); return this; }

            public Builder SetContentText(string text) { notification.Extras.PutString(Notification.ExtraText, text); return this; }

            public Builder SetSmallIcon(int icon) { notification.Icon = icon; return this; }

            public Builder SetColor(int argb) { notification.Color = argb; return this; }

            public Builder SetWhen(long when) { notification.When = when; return this; }

            public Builder SetContentIntent(PendingIntent intent) { notification.ContentIntent = intent; return this; }

            public Builder SetOngoing(bool ongoing) => SetFlag(NotificationFlags.OngoingEvent, ongoing);

            public Builder SetAutoCancel(bool autoCancel) => SetFlag(NotificationFlags.AutoCancel, autoCancel);

            // The headless device has no notification light.
            public Builder SetLights(int argb, int onMs, int offMs) => this;

            Builder SetFlag(NotificationFlags flag, bool on)
            {
                if (on) notification.Flags |= flag; else notification.Flags &= ~flag;
                return this;
            }

            // Each Build gives a separate copy, so later changes to the builder do not reach it.
            public Notification Build() => new Notification
            {
                ChannelId = notification.ChannelId,
                When = notification.When,
                Icon = notification.Icon,
                Color = notification.Color,
                ContentIntent = notification.ContentIntent,
                Flags = notification.Flags,
                Extras = new Bundle(notification.Extras),
            };
        }
    }

    public class NotificationManagerCompat : Java.Lang.Object
    {
        readonly NotificationManager manager;

        NotificationManagerCompat(NotificationManager manager) { this.manager = manager; }

        public static NotificationManagerCompat From(Context context)
            => new NotificationManagerCompat((NotificationManager)context.GetSystemService(Context.NotificationService));

        public void Notify(int id, Notification notification) => manager.Notify(id, notification);

    }
}

namespace AndroidX.Core.Content
{
    public class ContextCompat : Java.Lang.Object
    {
        public static Android.Content.PM.Permission CheckSelfPermission(Context context, string permission)
            => context.CheckSelfPermission(permission);
    }
}

namespace Google.Android.Material.BottomSheet
{
    /// <summary>
    /// In this stub the content is shown as a plain dialog, whereas Material places it in a sheet
    /// that slides up from the bottom of the screen.
    /// </summary>
    public class BottomSheetDialog : AndroidX.AppCompat.App.AppCompatDialog
    {
        public BottomSheetDialog(Context context) : base(context) { }

        public BottomSheetDialog(Context context, int theme) : base(context, theme) { }
    }

}
