// Stand-in for the Xamarin.Essentials package: Share of text. This host has no share sheet, so the
// shared text is printed on the host's output, where the screen is shown.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class ShareTextRequest
    {
        public string Text { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            Console.WriteLine($"[share] {request.Text}");
            return Task.CompletedTask;
        }
    }
}
