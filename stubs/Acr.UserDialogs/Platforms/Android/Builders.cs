// Stand-in for the Acr.UserDialogs package: the Android dialog builders for a confirm and a date
// prompt (AppCompat alert dialogs whose buttons call the config's OnAction).
using System;
using System.Globalization;
using Android.App;
using Android.Widget;

namespace Acr.UserDialogs.Builders
{
    public class ConfirmBuilder
    {
        // Title, message, an optional extra line of text, then OK and cancel. Only the buttons close it.
        public Dialog BuildDialog(Activity activity, ConfirmConfig config, string extraText)
        {
            var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(activity, config.AndroidStyleId ?? 0)
                .SetCancelable(false)
                .SetTitle(config.Title)
                .SetMessage(config.Message);
            if (!string.IsNullOrEmpty(extraText))
                builder.SetView(new TextView(activity) { Text = extraText });
            builder.SetPositiveButton(config.OkText, (s, e) => config.OnAction?.Invoke(true));
            builder.SetNegativeButton(config.CancelText, (s, e) => config.OnAction?.Invoke(false));
            return builder.Create();
        }
    }

    public static class DatePromptBuilder
    {
        // The date is typed into a field as yyyy-MM-dd; a text that is no date keeps the date shown.
        public static Dialog Build(Activity activity, DatePromptConfig config)
        {
            var shown = config.SelectedDate ?? DateTime.Today;
            var field = new EditText(activity) { Text = shown.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) };
            return new AndroidX.AppCompat.App.AlertDialog.Builder(activity)
                .SetCancelable(false)
                .SetTitle(config.Title)
                .SetView(field)
                .SetPositiveButton(config.OkText, (s, e) =>
                {
                    if (!DateTime.TryParse(field.Text, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                        date = shown;
                    config.OnAction?.Invoke(new DatePromptResult(true, date));
                })
                .SetNegativeButton(config.CancelText, (s, e) => config.OnAction?.Invoke(new DatePromptResult(false, shown)))
                .Create();
        }
    }
}
