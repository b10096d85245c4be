// Stand-in for the Xamarin.Essentials package: MediaPicker and FileResult. On a phone the camera app
// or the photo picker answers the request; on this host the request stays open (Request) until the
// host answers it with an image file's path (Answer), or cancels it, as the user does in those apps.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class FileResult
    {
        public FileResult(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    public static class MediaPicker
    {
        static TaskCompletionSource<FileResult> pending;

        /// <summary>
        /// Host side: what the open request asks for ("take a photo", "choose a photo"), null when
        /// none is open.
        /// </summary>
        public static string Request { get; private set; }

        public static Task<FileResult> CapturePhotoAsync() => Open("take a photo");

        public static Task<FileResult> PickPhotoAsync() => Open("choose a photo");

        static Task<FileResult> Open(string request)
        {
            // A new request replaces one left open, which ends as cancelled.
            Cancel();
            pending = new TaskCompletionSource<FileResult>();
            Request = request;
            return pending.Task;
        }

        /// <summary>
        /// Host side: answers the open request with an image file; false when the file is missing.
        /// </summary>
        public static bool Answer(string path)
        {
            if (pending == null || !File.Exists(path))
            {
                return false;
            }

            Complete(new FileResult(Path.GetFullPath(path)));
            return true;
        }

        /// <summary>
        /// Host side: the user leaves the camera or picker without a photo; the request ends with null.
        /// </summary>
        public static void Cancel()
        {
            if (pending != null)
            {
                Complete(null);
            }
        }

        static void Complete(FileResult result)
        {
            var request = pending;
            pending = null;
            Request = null;
            request.SetResult(result);
        }
    }
}
