// Stand-in for the Xamarin.Essentials package: Email.ComposeAsync, the phone's mail composer. This
// host has no mail app, so the message is kept as a draft: a MIME .eml file (attachments included)
// in the "outbox" folder of the data folder, where any mail program can open it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Xamarin.Essentials also offers Html; this stub has only PlainText, and the body is always
    /// written as text/plain.
    /// </summary>
    public enum EmailBodyFormat
    {
        PlainText
    }

    public class EmailAttachment
    {
        public EmailAttachment(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }
    }

    /// <summary>
    /// Unlike Xamarin.Essentials, this message has no To, Cc or Bcc lists, so drafts carry no
    /// recipient headers.
    /// </summary>
    public class EmailMessage
    {
        public string Subject { get; set; }

        public string Body { get; set; }

        public EmailBodyFormat BodyFormat { get; set; }

        public List<EmailAttachment> Attachments { get; set; } = new List<EmailAttachment>();
    }

    public static class Email
    {
        /// <summary>
        /// Writes the draft; an attachment whose file does not exist throws, as the composer's
        /// file sharing does.
        /// </summary>
        public static Task ComposeAsync(EmailMessage message)
        {
            var folder = Path.Combine(FileSystem.AppDataDirectory, "outbox");
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, DateTime.UtcNow.ToString("yyyyMMddHHmmssfff") + ".eml");
            File.WriteAllText(path, BuildMessage(message), Encoding.ASCII);
            Console.WriteLine($"[mail] draft {path}");
            return Task.CompletedTask;
        }

        static string BuildMessage(EmailMessage message)
        {
            var boundary = "----=_Part_" + Guid.NewGuid().ToString("N");
            var mime = new StringBuilder();
            mime.Append("Subject: ").Append(EncodeHeader(message.Subject ?? string.Empty)).Append("\r\n");
            mime.Append("Date: ").Append(DateTime.UtcNow.ToString("r")).Append("\r\n");
            mime.Append("MIME-Version: 1.0\r\n");
            mime.Append("X-Unsent: 1\r\n");
            mime.Append("Content-Type: multipart/mixed; boundary=\"").Append(boundary).Append("\"\r\n\r\n");

            mime.Append("--").Append(boundary).Append("\r\n");
            mime.Append("Content-Type: text/plain; charset=utf-8\r\n");
            mime.Append("Content-Transfer-Encoding: base64\r\n\r\n");
            mime.Append(Base64Lines(Encoding.UTF8.GetBytes(message.Body ?? string.Empty)));

            foreach (var attachment in message.Attachments ?? new List<EmailAttachment>())
            {
                var name = Path.GetFileName(attachment.FullPath);
                mime.Append("--").Append(boundary).Append("\r\n");
                mime.Append("Content-Type: ").Append(ContentType(name)).Append("; name=\"").Append(name).Append("\"\r\n");
                mime.Append("Content-Transfer-Encoding: base64\r\n");
                mime.Append("Content-Disposition: attachment; filename=\"").Append(name).Append("\"\r\n\r\n");
                mime.Append(Base64Lines(File.ReadAllBytes(attachment.FullPath)));
            }
            mime.Append("--").Append(boundary).Append("--\r\n");
            return mime.ToString();
        }

        static string EncodeHeader(string text)
        {
            return "=?utf-8?B?" + Convert.ToBase64String(Encoding.UTF8.GetBytes(text)) + "?=";
        }

        // Base64 in lines of 76 characters, as MIME asks.
        static string Base64Lines(byte[] bytes)
        {
            var base64 = Convert.ToBase64String(bytes);
            var lines = new StringBuilder();
            for (int i = 0; i < base64.Length; i += 76)
            {
                lines.Append(base64, i, Math.Min(76, base64.Length - i)).Append("\r\n");
            }
            return lines.ToString();
        }

        static string ContentType(string fileName)
        {
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".pdf":
                    return "application/pdf";
                case ".csv":
                    return "text/csv";
                default:
                    return "application/octet-stream";
            }
        }
    }
}
