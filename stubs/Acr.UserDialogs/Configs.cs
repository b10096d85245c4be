// Stand-in for the Acr.UserDialogs package: the configurations of the dialogs the app builds
// (confirm, date prompt, action sheet) and the date prompt's result.
using System;
using System.Collections.Generic;

namespace Acr.UserDialogs
{
    public class ConfirmConfig
    {
        public string Title { get; set; }

        public string Message { get; set; }

        public string OkText { get; set; } = "Ok";

        public string CancelText { get; set; } = "Cancel";

        // The Android theme of the dialog; null for the default one.
        public int? AndroidStyleId { get; set; }

        // Called with true for OK, false for cancel.
        public Action<bool> OnAction { get; set; }
    }

    public class DatePromptConfig
    {
        public string Title { get; set; }

        public DateTime? SelectedDate { get; set; }

        public string OkText { get; set; } = "Ok";

        public string CancelText { get; set; } = "Cancel";

        public Action<DatePromptResult> OnAction { get; set; }
    }

    public class DatePromptResult
    {
        public DatePromptResult(bool ok, DateTime selectedDate)
        {
            Ok = ok;
            SelectedDate = selectedDate;
        }

        public bool Ok { get; }

        public DateTime SelectedDate { get; }
    }

    public class ActionSheetConfig
    {
        public string Title { get; set; }

        public IList<ActionSheetOption> Options { get; set; } = new List<ActionSheetOption>();

        public ActionSheetOption Destructive { get; set; }

        public ActionSheetOption Cancel { get; set; }
    }

    public class ActionSheetOption
    {
        public ActionSheetOption(string text, Action action = null, string icon = null)
        {
            Text = text;
            Action = action;
            ItemIcon = icon;
        }

        public string Text { get; set; }

        public Action Action { get; set; }

        // The name of the row's icon image.
        public string ItemIcon { get; set; }
    }
}
