using System;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;

namespace Core.Utility.DialogUtil
{
    /// <summary>
    /// The app's short-hand for the dialogs of Acr.UserDialogs (UserDialogs.Instance): toasts for
    /// success and error messages, a loading dialog that can cancel the work it waits for, confirm
    /// and alert. Short messages stay 2 seconds, long ones 3.5 seconds, as Android toasts do.
    /// </summary>
    public class Dialog
    {
        static readonly TimeSpan ShortDuration = TimeSpan.FromSeconds(2);
        static readonly TimeSpan LongDuration = TimeSpan.FromSeconds(3.5);

        protected Dialog()
        {
        }

        #region Toast

        public static void ShowSuccessShort(string message)
        {
            UserDialogs.Instance.Toast(message, ShortDuration);
        }

        public static void ShowSuccessLong(string message)
        {
            UserDialogs.Instance.Toast(message, LongDuration);
        }

        public static void ShowErrorShort(string message)
        {
            UserDialogs.Instance.Toast(message, ShortDuration);
        }

        public static void ShowErrorLong(string message)
        {
            UserDialogs.Instance.Toast(message, LongDuration);
        }

        #endregion Toast

        #region Loading

        /// <summary>
        /// Shows the message until the returned dialog is hidden or disposed. With a cancellation
        /// source, the dialog offers a cancel button that cancels it.
        /// </summary>
        public static IProgressDialog ShowLoadingMessage(string message, CancellationTokenSource cancellationTokenSource)
        {
            Action onCancel = null;
            if (cancellationTokenSource != null)
                onCancel = cancellationTokenSource.Cancel;
            return UserDialogs.Instance.Loading(message, onCancel, StringService.GetLocalizedString("all_cancel_uppercase"));
        }

        #endregion Loading

        #region Confirm and Alert

        /// <summary>
        /// True when the OK button is chosen, false for the cancel button.
        /// </summary>
        public static Task<bool> ConfirmAsync(string title, string message, string okText, string cancelText)
        {
            return UserDialogs.Instance.ConfirmAsync(message, title, okText, cancelText);
        }

        /// <summary>
        /// Completes when the alert is closed with its OK button.
        /// </summary>
        public static Task AlertAsync(string title, string message, string okText)
        {
            return UserDialogs.Instance.AlertAsync(message, title, okText);
        }

        #endregion Confirm and Alert
    }
}
