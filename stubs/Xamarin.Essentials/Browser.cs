// Stand-in for the Xamarin.Essentials package: Browser and its launch options. This host has no web
// browser, so opening a page prints its address on the host's output, where the screen is shown.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum BrowserLaunchMode
    {
        SystemPreferred
    }

    public enum BrowserTitleMode
    {
        Show
    }

    public class BrowserLaunchOptions
    {
        public BrowserLaunchMode LaunchMode { get; set; }

        public BrowserTitleMode TitleMode { get; set; }

        public System.Drawing.Color? PreferredToolbarColor { get; set; }

        public System.Drawing.Color? PreferredControlColor { get; set; }
    }

    public static class Browser
    {
        public static Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
        {
            if (uri == null)
            {
                throw new ArgumentNullException(nameof(uri));
            }

            Console.WriteLine($"[browser] {uri}");
            return Task.FromResult(true);
        }
    }
}
