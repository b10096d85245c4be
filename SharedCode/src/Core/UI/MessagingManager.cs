/*
 * Receives Message objects published through Xamarin.Forms MessagingCenter and turns each into UI.
 * Trace and analytics kinds go to DiagnosticTool, toasts and alerts to Dialog, and prompts, action
 * sheets and the date prompt to the current main page. Long-running tasks get a loading overlay.
 * Receive moves every message onto the main thread, and ShowAsync dispatches by Type, falling back
 * to a menu, a confirmation or an alert according to what the message carries. The single instance
 * owns the one overlay in _loading. The message's callbacks report the user's answer back to the
 * sender.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.DialogUtil;
using Core.Utility.Messages;
using Xamarin.Forms;

namespace Core.UI
{
    /// <summary>
    /// Draws the Message objects sent on the "message" channel: alerts, confirmations, toasts,
    /// menus, prompts, the pouring-time picker, the contact dialog and the loading screen; trace
    /// messages go to the diagnostics. One instance per process, subscribed once in App.OnStart.
    /// </summary>
    public class MessagingManager
    {
        private static readonly object _lockObj = new object();
        /// <summary>
        /// Volatile so a thread that skips the lock in Instance sees a fully constructed object.
        /// </summary>
        private static volatile MessagingManager _instance;
        /// <summary>
        /// Set before subscribing and cleared by UnsubscribeSendMessageEvent, so the manager can
        /// subscribe again after unsubscribing.
        /// </summary>
        private bool _subscribed;

        /// <summary>
        /// Loading screen of the ForegroundService message being shown, closed by
        /// HideLoadingScreen or when its task ends.
        /// </summary>
        private IDisposable _loading;

        /// <summary>
        /// Double-checked locking: the outer test avoids the lock once the instance exists, and the
        /// inner test stops two threads that both saw null from each creating one.
        /// </summary>
        public static MessagingManager Instance()
        {
            if (_instance == null)
            {
                lock (_lockObj)
                {
                    if (_instance == null)
                    {
                        _instance = new MessagingManager();
                    }
                }
            }
            return _instance;
        }

        /// <summary>
        /// Senders use object as sender type, except the sensors page and the SmartHub settings,
        /// which send as their own type; repeated calls subscribe once.
        /// </summary>
        public void SubscribeSendMessageEvent()
        {
            if (_subscribed)
            {
                return;
            }
            _subscribed = true;
            // MessagingCenter matches a subscription on the exact sender type argument, so each
            // sender type in use needs its own Subscribe call to reach Receive.
            MessagingCenter.Subscribe<object, Message>(this, Message.KeyMessage, Receive);
            MessagingCenter.Subscribe<ViewModels.SensorsViewModel, Message>(this, Message.KeyMessage, Receive);
            MessagingCenter.Subscribe<ViewModels.SmartHubSettingsViewModel, Message>(this, Message.KeyMessage, Receive);
        }

        private void Receive(object sender, Message message)
        {
            if (message == null)
            {
                return;
            }
            // Dialogs must be shown on the UI thread; the catch keeps an exception from escaping
            // the async lambda, which nothing awaits.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await ShowAsync(message);
                }
                catch (Exception e)
                {
                    // Not Logger.Debug: it sends an ErrorTrace message back on this channel.
                    System.Diagnostics.Debug.WriteLine("MessagingManager: " + e);
                }
            });
        }

        public void UnsubscribeSendMessageEvent()
        {
            MessagingCenter.Unsubscribe<object, Message>(this, Message.KeyMessage);
            MessagingCenter.Unsubscribe<ViewModels.SensorsViewModel, Message>(this, Message.KeyMessage);
            MessagingCenter.Unsubscribe<ViewModels.SmartHubSettingsViewModel, Message>(this, Message.KeyMessage);
            // Cleared after all three removals, so the next SubscribeSendMessageEvent registers
            // afresh.
            _subscribed = false;
        }

        #region Presentation
        private async Task ShowAsync(Message message)
        {
            switch (message.Type)
            {
                case MessageType.EventTrace:
                case MessageType.Analytics:
                    // The event name falls back from Text to Title to the type's name; for
                    // example, an EventTrace with neither gives "EventTrace".
                    DiagnosticTool.TrackEvent(message.Text ?? message.Title ?? message.Type.ToString(), message.Properties);
                    return;

                case MessageType.ErrorTrace:
                    // Error traces without an attachment are dropped.
                    if (message.Attachment != null)
                    {
                        DiagnosticTool.TrackError(message.Attachment, message.Properties);
                    }
                    return;

                case MessageType.HideLoadingScreen:
                    HideLoading();
                    // Called with true after the overlay is closed, so the sender can go on
                    // knowing the loading screen is gone.
                    message.ConfirmAction?.Invoke(true);
                    return;

                case MessageType.ShowPopup:
                    // The sender's action shows or hides its own popup on the main thread.
                    message.ConfirmAction?.Invoke(true);
                    return;

                case MessageType.ForegroundService:
                case MessageType.MigrationData:
                    // Awaited, so the overlay code keeps running until the message's task ends.
                    await ShowLoadingAsync(message);
                    return;

                case MessageType.Toast:
                case MessageType.ToastShort:
                case MessageType.ToastMessage:
                case MessageType.ToastWithNoAction:
                case MessageType.Success:
                case MessageType.SuccessAPI:
                case MessageType.ShowSuccessToast:
                case MessageType.Deleted:
                    // All success-style kinds share the short success toast; TextOf picks what it
                    // says.
                    Dialog.ShowSuccessShort(TextOf(message));
                    return;

                case MessageType.LongTime:
                    Dialog.ShowSuccessLong(TextOf(message));
                    return;

                case MessageType.Failure:
                case MessageType.ShowErrorToast:
                case MessageType.DeletedFailure:
                    Dialog.ShowErrorShort(TextOf(message));
                    return;

                case MessageType.Prompt:
                case MessageType.Input:
                    await ShowPromptAsync(message);
                    return;

                case MessageType.SetPouringTime:
                    await ShowDateTimePickerAsync(message);
                    return;

                case MessageType.SupportDialog:
                case MessageType.ContactUs:
                case MessageType.ShowContactCustomerServiceProgrammaticallyPopupFromForm:
                    await ShowContactAsync(message);
                    return;
            }

            // Menus carry their items; the other kinds (Event1/Event2 too: the mix form's warnings
            // and its unsaved-changes question) ask for a yes/no when an action waits for the
            // answer, and are plain alerts otherwise.
            if (message.MenuItems != null && message.MenuItems.Count > 0)
            {
                // Types not handled above, including Menu and NotCancelConfirm, reach this
                // fallback; a Menu message with an empty list falls through to the plain alert,
                // which then shows the title as its text.
                await ShowMenuAsync(message.Title, message.MenuItems, message.CancelText);
            }
            else if (message.ConfirmAction != null || message.CancelAction != null)
            {
                await ShowConfirmAsync(message);
            }
            else
            {
                await Dialog.AlertAsync(message.Title, TextOf(message), message.OkText ?? StringService.GetLocalizedString("all_ok_uppercase"));
            }
        }

        /// <summary>
        /// Precedence is Text, then the MessageContent lines joined by newlines, then Title, then
        /// an empty string; for example, Text null and MessageContent ["a","b"] give "a" and "b" on
        /// two lines.
        /// </summary>
        private static string TextOf(Message message)
        {
            if (!string.IsNullOrEmpty(message.Text))
            {
                return message.Text;
            }
            if (message.MessageContent != null && message.MessageContent.Count > 0)
            {
                return string.Join(Environment.NewLine, message.MessageContent);
            }
            return message.Title ?? string.Empty;
        }

        private static async Task ShowConfirmAsync(Message message)
        {
            // NotCancelConfirm shows a single-button alert and always counts as confirmed, so its
            // CancelAction never runs.
            bool notCancelable = message.Type == MessageType.NotCancelConfirm;
            string okText = message.OkText ?? StringService.GetLocalizedString("all_ok_uppercase");
            string cancelText = notCancelable ? null : message.CancelText ?? StringService.GetLocalizedString("all_cancel_uppercase");

            bool confirmed;
            if (notCancelable)
            {
                await Dialog.AlertAsync(message.Title, TextOf(message), okText);
                confirmed = true;
            }
            else
            {
                confirmed = await Dialog.ConfirmAsync(message.Title, TextOf(message), okText, cancelText);
            }

            // Only one callback runs: ConfirmAction with true on OK, or CancelAction with false on
            // cancel.
            if (confirmed)
            {
                message.ConfirmAction?.Invoke(true);
            }
            else
            {
                message.CancelAction?.Invoke(false);
            }
        }

        /// <summary>
        /// Shows the item titles as an action sheet and runs the command of the picked item.
        /// </summary>
        private static async Task ShowMenuAsync(string title, IList<ImageMenuItem> menuItems, string cancelText = null)
        {
            // Without a main page nothing is shown and no item's command runs.
            var page = Application.Current?.MainPage;
            if (page == null)
            {
                return;
            }
            // Items without a title are dropped, because the picked item is found again by its
            // title.
            var items = menuItems.Where(item => item != null && !string.IsNullOrEmpty(item.Title)).ToList();
            string picked = await page.DisplayActionSheet(title, cancelText ?? StringService.GetLocalizedString("all_cancel_uppercase"), null, items.Select(item => item.Title).ToArray());
            // When two items share a title the first wins; cancel or dismissal returns a value
            // that matches no item unless an item's title equals the cancel text, so nothing runs.
            var pickedItem = items.FirstOrDefault(item => item.Title == picked);
            // The item itself is the command parameter, both for CanExecute and Execute.
            if (pickedItem?.Command != null && pickedItem.Command.CanExecute(pickedItem))
            {
                pickedItem.Command.Execute(pickedItem);
            }
        }

        private static async Task ShowPromptAsync(Message message)
        {
            var page = Application.Current?.MainPage;
            if (page == null)
            {
                return;
            }
            // Only InputType "number", in any case, gives the numeric keyboard; any other value or
            // null gives the default one.
            var keyboard = "number".Equals(message.InputType, StringComparison.OrdinalIgnoreCase) ? Keyboard.Numeric : Keyboard.Default;
            string result = await page.DisplayPromptAsync(message.Title ?? string.Empty, message.Text ?? string.Empty,
                message.OkText ?? StringService.GetLocalizedString("all_ok_uppercase"),
                message.CancelText ?? StringService.GetLocalizedString("all_cancel_uppercase"),
                keyboard: keyboard);
            // A cancelled prompt passes null to the sender unchanged.
            message.ActionWithResultString?.Invoke(result);
        }

        /// <summary>
        /// Asks for a date and time typed as "yyyy-MM-dd HH:mm", starting from the selected value.
        /// A dismissed or unreadable answer gives default(DateTime), as the senders expect.
        /// </summary>
        private static async Task ShowDateTimePickerAsync(Message message)
        {
            // Used both as the prompt's message text and as the parse pattern, so the user sees
            // the exact shape expected.
            const string format = "yyyy-MM-dd HH:mm";
            var page = Application.Current?.MainPage;
            if (page == null)
            {
                return;
            }
            // default(DateTime) in SelectedDateTime means nothing was chosen yet, so the current
            // local time is offered instead.
            string initial = message.SelectedDateTime == default(DateTime) ? DateTime.Now.ToString(format, CultureInfo.InvariantCulture) : message.SelectedDateTime.ToString(format, CultureInfo.InvariantCulture);
            string result = await page.DisplayPromptAsync(message.Title ?? StringService.GetLocalizedString("all_pouring_time"), format,
                StringService.GetLocalizedString("all_ok_uppercase"), StringService.GetLocalizedString("all_cancel_uppercase"),
                initialValue: initial);

            DateTime picked = default(DateTime);
            if (result != null)
            {
                // On failure TryParseExact leaves picked at default(DateTime); text with other
                // separators or field order fails this way.
                DateTime.TryParseExact(result.Trim(), format, CultureInfo.InvariantCulture, DateTimeStyles.None, out picked);
            }
            message.ActionWithResultDateTime?.Invoke(picked);
        }

        /// <summary>
        /// The contact dialog lists the phone number and e-mail address from ContactDetails, the
        /// extra lines of MessageContent and the menu items the sender added (e.g. Review).
        /// </summary>
        private static async Task ShowContactAsync(Message message)
        {
            // Order is producer, phone, e-mail, then MessageContent; empty or missing details are
            // skipped.
            var lines = new List<string>();
            if (message.ContactDetails != null)
            {
                if (message.ContactDetails.TryGetValue("producerName", out var producer) && !string.IsNullOrEmpty(producer))
                {
                    lines.Add(producer);
                }
                if (message.ContactDetails.TryGetValue("phoneNumber", out var phone) && !string.IsNullOrEmpty(phone))
                {
                    lines.Add(phone);
                }
                if (message.ContactDetails.TryGetValue("email", out var email) && !string.IsNullOrEmpty(email))
                {
                    lines.Add(email);
                }
            }
            if (message.MessageContent != null)
            {
                lines.AddRange(message.MessageContent);
            }
            if (!string.IsNullOrEmpty(message.Text))
            {
                // Inserted at the top, so the sender's Text appears above the contact details.
                lines.Insert(0, message.Text);
            }

            string title = message.Title ?? StringService.GetLocalizedString("side_bar_contact_us");
            if (message.MenuItems != null && message.MenuItems.Count > 0)
            {
                // An action sheet has no body text, so the title and the lines are joined into its
                // title, and the sender's items give the actions.
                await ShowMenuAsync(title + Environment.NewLine + string.Join(Environment.NewLine, lines), message.MenuItems);
            }
            else
            {
                await Dialog.AlertAsync(title, string.Join(Environment.NewLine, lines), StringService.GetLocalizedString("all_ok_uppercase"));
            }
        }

        private async Task ShowLoadingAsync(Message message)
        {
            // Closes any overlay left open, so at most one is shown.
            HideLoading();
            _loading = Dialog.ShowLoadingMessage(TextOf(message), null);
            // Kept locally to tell, after the await, whether HideLoadingScreen or a newer loading
            // message has replaced or closed this overlay.
            var loading = _loading;
            try
            {
                if (message.TaskDuringLoading != null)
                {
                    await message.TaskDuringLoading;
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Debug.WriteLine("MessagingManager: " + e);
            }
            finally
            {
                // Closes only its own overlay: a newer one stays open, and without a task the
                // overlay stays until a HideLoadingScreen message arrives.
                if (message.TaskDuringLoading != null && ReferenceEquals(loading, _loading))
                {
                    HideLoading();
                }
            }
        }

        private void HideLoading()
        {
            // Disposing closes the overlay; setting the field to null makes repeated calls do
            // nothing.
            _loading?.Dispose();
            _loading = null;
        }
        #endregion
    }
}
