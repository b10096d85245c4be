using System;
using System.IO;
using System.Text;
using Core.Utility;

namespace Core.UI.Utility
{
    /// <summary>
    /// Hands an e-mail with attachments to the phone's mail app. This host has none, so the mail
    /// is written as a draft (a MIME .eml file, attachments included) to the "outbox" folder of
    /// the app's data folder, where any mail program can open it.
    /// </summary>
    public static class Mail
    {
        /// <summary>
        /// Returns the path of the draft, or null when it could not be written. Attachments that
        /// do not exist are left out.
        /// </summary>
        public static string Send(string subject, string body, string[] attachments = null, string to = null)
        {
            try
            {
                var folder = Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "outbox");
                Directory.CreateDirectory(folder);
                var path = Path.Combine(folder, DateTime.UtcNow.ToString("yyyyMMddHHmmssfff") + ".eml");
                File.WriteAllText(path, BuildMessage(subject, body, attachments, to), Encoding.ASCII);
                Logger.Message("Mail draft written: {0}", path);
                return path;
            }
            catch (Exception e)
            {
                Logger.Debug(e);
                return null;
            }
        }

        private static string BuildMessage(string subject, string body, string[] attachments, string to)
        {
            var boundary = "----=_Part_" + Guid.NewGuid().ToString("N");
            var mime = new StringBuilder();
            if (!string.IsNullOrEmpty(to))
            {
                mime.Append("To: ").Append(to).Append("\r\n");
            }
            mime.Append("Subject: ").Append(EncodeHeader(subject ?? string.Empty)).Append("\r\n");
            mime.Append("Date: ").Append(DateTime.UtcNow.ToString("r")).Append("\r\n");
            mime.Append("MIME-Version: 1.0\r\n");
            mime.Append("X-Unsent: 1\r\n");
            mime.Append("Content-Type: multipart/mixed; boundary=\"").Append(boundary).Append("\"\r\n\r\n");

            mime.Append("--").Append(boundary).Append("\r\n");
            mime.Append("Content-Type: text/plain; charset=utf-8\r\n");
            mime.Append("Content-Transfer-Encoding: base64\r\n\r\n");
            mime.Append(Base64Lines(Encoding.UTF8.GetBytes(body ?? string.Empty)));

            if (attachments != null)
            {
                foreach (var attachment in attachments)
                {
                    if (string.IsNullOrEmpty(attachment) || !File.Exists(attachment))
                    {
                        continue;
                    }
                    var name = Path.GetFileName(attachment);
                    mime.Append("--").Append(boundary).Append("\r\n");
                    mime.Append("Content-Type: ").Append(ContentType(name)).Append("; name=\"").Append(name).Append("\"\r\n");
                    mime.Append("Content-Transfer-Encoding: base64\r\n");
                    mime.Append("Content-Disposition: attachment; filename=\"").Append(name).Append("\"\r\n\r\n");
                    mime.Append(Base64Lines(File.ReadAllBytes(attachment)));
                }
            }
            mime.Append("--").Append(boundary).Append("--\r\n");
            return mime.ToString();
        }

        private static string EncodeHeader(string text)
        {
            return "=?utf-8?B?" + Convert.ToBase64String(Encoding.UTF8.GetBytes(text)) + "?=";
        }

        /// <summary>
        /// Base64 in lines of 76 characters, as MIME asks.
        /// </summary>
        private static string Base64Lines(byte[] bytes)
        {
            var base64 = Convert.ToBase64String(bytes);
            var lines = new StringBuilder();
            for (int i = 0; i < base64.Length; i += 76)
            {
                lines.Append(base64, i, Math.Min(76, base64.Length - i)).Append("\r\n");
            }
            return lines.ToString();
        }

        private static string ContentType(string fileName)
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
