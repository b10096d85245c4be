// Stand-in for the Acr.UserDialogs package: the shared dialog service. Every dialog is put in
// UserDialogs.Open, where the host shows it; the host's answer (OpenDialog.Answer) runs the dialog's
// callback and completes its task. Works with no Android activity.
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public abstract class AbstractUserDialogs : IUserDialogs
    {
        IProgressDialog loading;

        public virtual Task AlertAsync(string message, string title = null, string okText = null,
                                       CancellationToken? cancelToken = null)
        {
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            var dialog = UserDialogs.Add(new OpenDialog("alert", title, message, new[] { okText ?? "Ok" }, false,
                                                        (index, text) => index == 0 ? () => done.TrySetResult(true) : null));
            return WithCancel(done, dialog, cancelToken);
        }

        public virtual IDisposable Confirm(ConfirmConfig config)
        {
            return UserDialogs.Add(new OpenDialog("confirm", config.Title, config.Message,
                                                  new[] { config.OkText, config.CancelText }, false,
                                                  (index, text) => index < 0 ? null : () => config.OnAction?.Invoke(index == 0)));
        }

        public virtual Task<bool> ConfirmAsync(string message, string title = null, string okText = null,
                                               string cancelText = null, CancellationToken? cancelToken = null)
        {
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            var config = new ConfirmConfig { Message = message, Title = title, OnAction = ok => done.TrySetResult(ok) };
            if (okText != null) config.OkText = okText;
            if (cancelText != null) config.CancelText = cancelText;
            return WithCancel(done, this.Confirm(config), cancelToken);
        }

        // The answer is OK, Cancel, or a typed date (which is then taken as OK).
        public virtual IDisposable DatePrompt(DatePromptConfig config)
        {
            var shown = config.SelectedDate ?? DateTime.Today;
            // This stub shows the preset date as "yyyy-MM-dd" text for the host to answer, unlike
            // Acr.UserDialogs, which opens the platform's native date picker.
            var message = shown.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            return UserDialogs.Add(new OpenDialog("date", config.Title, message,
                                                  new[] { config.OkText, config.CancelText }, true,
                                                  (index, text) =>
                                                  {
                                                      var date = shown;
                                                      if (index < 0 && !TryParseDate(text, out date)) return null;
                                                      var result = new DatePromptResult(index != 1, date);
                                                      return () => config.OnAction?.Invoke(result);
                                                  }));
        }

        // Written to the console and kept on show until the time is up (3 s unless given).
        public virtual IDisposable Toast(string message, TimeSpan? dismissTimer = null)
        {
            Console.WriteLine("[toast] " + message);
            var dialog = UserDialogs.Add(new OpenDialog("toast", null, message, null, false, (index, text) => () => { }));
            Timer timer = null;
            timer = new Timer(_ =>
            {
                dialog.Close();
                timer.Dispose();
            }, null, dismissTimer ?? TimeSpan.FromSeconds(3), Timeout.InfiniteTimeSpan);
            return dialog;
        }

        public virtual IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null)
        {
            var dialog = new ProgressDialog(title, onCancel, cancelText);
            dialog.Show();
            loading = dialog;
            return dialog;
        }

        public virtual void HideLoading() => loading?.Hide();

        static bool TryParseDate(string text, out DateTime date)
            => DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
               || DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out date);

        // Cancelling the token closes the dialog and cancels the task.
        static Task<T> WithCancel<T>(TaskCompletionSource<T> done, IDisposable dialog, CancellationToken? cancelToken)
        {
            if (cancelToken is CancellationToken token && token.CanBeCanceled)
            {
                var registration = token.Register(() =>
                {
                    dialog?.Dispose();
                    done.TrySetCanceled(token);
                });
                done.Task.ContinueWith(_ => registration.Dispose(), TaskScheduler.Default);
            }
            return done.Task;
        }

        // A loading dialog: on show from Show until Hide or Dispose; its title can change while shown.
        sealed class ProgressDialog : IProgressDialog
        {
            readonly Action onCancel;
            readonly string cancelText;
            string title;
            OpenDialog shown;

            public ProgressDialog(string title, Action onCancel, string cancelText)
            {
                this.title = title;
                this.onCancel = onCancel;
                this.cancelText = cancelText;
            }

            public string Title
            {
                get => title;
                set
                {
                    title = value;
                    var dialog = shown;
                    if (dialog != null) dialog.Title = value;
                }
            }

            public void Show()
            {
                if (shown != null && shown.IsOpen) return;
                var buttons = onCancel == null ? null : new[] { cancelText ?? "Cancel" };
                shown = UserDialogs.Add(new OpenDialog("loading", title, null, buttons, false,
                                                       (index, text) => index == 0 ? onCancel : null));
            }

            public void Hide()
            {
                shown?.Close();
                shown = null;
            }

            public void Dispose() => Hide();
        }
    }
}
