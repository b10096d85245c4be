using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Utility.Custom;
using Xamarin.Forms;

namespace Core.Utility.Messages
{
    /// <summary>
    /// Payload of the "message" MessagingCenter channel: a request to show something to the user
    /// (alert, confirmation, toast, menu, input...) or a diagnostic event. Type tells the receiver
    /// how to present it; the other fields are used as that presentation needs them.
    /// </summary>
    public partial class Message
    {
        #region Content
        public MessageType Type { get; set; }

        /// <summary>
        /// Number identifying the message, e.g. a permission or error code, for tracking.
        /// </summary>
        public int Code { get; set; }

        public string Title { get; set; }

        public string Text { get; set; }

        public List<string> MessageContent { get; set; }

        /// <summary>
        /// Extra values logged with event traces.
        /// </summary>
        public Dictionary<string, string> Properties { get; set; }

        /// <summary>
        /// The exception behind an error trace.
        /// </summary>
        public Exception Attachment { get; set; }

        public Dictionary<string, string> ContactDetails { get; set; }

        public List<ImageMenuItem> MenuItems { get; set; }

        public ContentPage ReferenceContentPage { get; set; }
        #endregion

        #region Buttons and results
        public string OkText { get; set; }

        public string CancelText { get; set; }

        /// <summary>
        /// Called when the user confirms; the argument is true for the confirming button.
        /// </summary>
        public Action<bool> ConfirmAction { get; set; }

        /// <summary>
        /// Called when the user cancels; the argument is false.
        /// </summary>
        public Action<bool> CancelAction { get; set; }

        /// <summary>
        /// Input type of a prompt, e.g. "number".
        /// </summary>
        public string InputType { get; set; }

        public Action<string> ActionWithResultString { get; set; }

        public DateTime SelectedDateTime { get; set; }

        public DateTime MinimumDateTime { get; set; }

        /// <summary>
        /// Called with the picked date and time, or default(DateTime) when the picker is dismissed.
        /// </summary>
        public Action<DateTime> ActionWithResultDateTime { get; set; }

        /// <summary>
        /// Work to wait for while a loading screen is shown.
        /// </summary>
        public Task<bool> TaskDuringLoading { get; set; }
        #endregion
    }
}
