// Stand-in for the Acr.UserDialogs package: UserDialogs.Instance and Init, and the list of dialogs on
// show (Open) that the host's screen lists and answers.
using System;
using System.Collections.Generic;
using Android.App;

namespace Acr.UserDialogs
{
    public static class UserDialogs
    {
        static readonly List<OpenDialog> open = new List<OpenDialog>();
        static IUserDialogs instance;

        // Without Init the dialogs go to the activity on top, or to the host alone when there is none.
        public static IUserDialogs Instance
        {
            get => instance ??= new UserDialogsImpl(() => ActivityThread.CurrentActivity);
            set => instance = value;
        }

        public static void Init(Activity activity) => Instance = new UserDialogsImpl(() => activity);

        // The dialogs on show, oldest first.
        public static IReadOnlyList<OpenDialog> Open
        {
            get { lock (open) return open.ToArray(); }
        }

        internal static OpenDialog Add(OpenDialog dialog)
        {
            lock (open) open.Add(dialog);
            return dialog;
        }

        internal static bool Remove(OpenDialog dialog)
        {
            lock (open) return open.Remove(dialog);
        }

        internal static bool Contains(OpenDialog dialog)
        {
            lock (open) return open.Contains(dialog);
        }
    }
}
