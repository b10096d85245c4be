using System;
using System.Linq;
using System.Threading.Tasks;
using Core.Utility;
using Xamarin.Essentials;

namespace Core.UI.Utility
{
    /// <summary>
    /// Hands an e-mail with attachments to the phone's mail composer.
    /// </summary>
    public static class Mail
    {
        /// <summary>
        /// The body is plain text. Attachments without a path are left out; a failure is only logged.
        /// </summary>
        public static async Task Send(string subject, string body, string[] attachments = null)
        {
            try
            {
                await Email.ComposeAsync(new EmailMessage
                {
                    Subject = subject,
                    Body = body,
                    BodyFormat = EmailBodyFormat.PlainText,
                    Attachments = (attachments ?? new string[0]).Where(a => !string.IsNullOrEmpty(a)).Select(a => new EmailAttachment(a)).ToList()
                });
            }
            catch (Exception e)
            {
                Logger.Debug(e);
            }
        }
    }
}
