// Stand-in for the Acr.UserDialogs package: the Android dialog service. The shared dialogs go to the
// host's list (AbstractUserDialogs); Show and ShowDialog put Android dialogs and dialog fragments on
// the top activity, for subclasses that build their own.
using System;
using Acr.UserDialogs.Fragments;
using Android.App;
using AndroidX.AppCompat.App;

namespace Acr.UserDialogs
{
    public class UserDialogsImpl : AbstractUserDialogs
    {
        public const string FragmentTag = "UserDialogs";

        public UserDialogsImpl(Func<Activity> getTopActivity)
        {
            TopActivityFunc = getTopActivity;
        }

        protected Func<Activity> TopActivityFunc { get; }

        // Builds the dialog on the activity's main thread and shows it; disposing dismisses it.
        protected virtual IDisposable Show(Activity activity, Func<Dialog> dialogBuilder)
        {
            Dialog dialog = null;
            RunOn(activity, () =>
            {
                dialog = dialogBuilder();
                dialog?.Show();
            });
            return new Closer(() => RunOn(activity, () => dialog?.Dismiss()));
        }

        protected virtual IDisposable ShowDialog<TFragment, TConfig>(AppCompatActivity activity, TConfig config)
            where TFragment : AbstractAppCompatDialogFragment<TConfig>, new()
            where TConfig : class
        {
            var fragment = new TFragment { Config = config };
            RunOn(activity, () => fragment.Show(activity.SupportFragmentManager, FragmentTag));
            return new Closer(() => RunOn(activity, fragment.Dismiss));
        }

        static void RunOn(Activity activity, Action action)
        {
            if (activity == null) action();
            else activity.RunOnUiThread(action);
        }

        sealed class Closer : IDisposable
        {
            Action close;

            public Closer(Action close) { this.close = close; }

            public void Dispose()
            {
                var action = close;
                close = null;
                action?.Invoke();
            }
        }
    }
}
