using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Core.UI.Utility
{
    /// <summary>
    /// Hands a text to the platform's share sheet (mail, messages...). The title heads the shared
    /// text.
    /// </summary>
    public static class ShareUtility
    {
        public static Task ShareAsync(string text, string title)
        {
            return Share.RequestAsync(new ShareTextRequest
            {
                Text = string.IsNullOrEmpty(title) ? text : title + "\n" + text
            });
        }
    }
}
