/*
 * Overrides the date prompt of the user dialogs implementation. On an AppCompat activity it shows
 * the date picker as a DateAppCompatDialogFragment; otherwise it builds the dialog on the plain
 * activity with DatePromptBuilder.
 */
using System;
using Acr.UserDialogs;
using Acr.UserDialogs.Builders;
using Acr.UserDialogs.Extensions;
using Acr.UserDialogs.Fragments;
using Android.App;
using Android.Content;
using Android.Views;
using AndroidX.AppCompat.App;

namespace SharedCode.Utility.UserDialogs {
    public class GTUserDialogsImpl : UserDialogsImpl {
        public GTUserDialogsImpl(Func<Activity> getTopActivity) : base(getTopActivity) {
            
        }

        public override IDisposable DatePrompt(DatePromptConfig config) {
            // The top activity is read once and used for both the type check and the fallback.
            var activity = this.TopActivityFunc();
            var appcompatActivity = activity as AppCompatActivity;

            if (appcompatActivity != null)
                return this.ShowDialog<DateAppCompatDialogFragment, DatePromptConfig>(
                                                                                      appcompatActivity, config);

            return this.Show(activity, () => DatePromptBuilder.Build(activity, config));
        }
    }
}
