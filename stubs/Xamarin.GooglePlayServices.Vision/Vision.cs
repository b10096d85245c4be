// Stand-in for Xamarin.GooglePlayServices.Vision's detector pipeline (Android.Gms.Vision): a
// Detector turns camera frames into detections for its processor. The headless camera's frames
// are image files: CameraSource sends the newest picture in the "camera" folder of the data folder
// (APP_DATA_DIR, else ./data) to its detector twice a second while it runs.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;

namespace Android.Gms.Vision
{
    public abstract class Detector : Java.Lang.Object
    {
        readonly object gate = new object();
        IProcessor processor;

        public virtual bool IsOperational => true;

        public abstract SparseArray Detect(Frame frame);

        public void SetProcessor(IProcessor processor)
        {
            lock (gate) this.processor = processor;
        }

        // Detects in the frame and hands the result (even an empty one) to the processor.
        public void ReceiveFrame(Frame frame)
        {
            IProcessor target;
            lock (gate) target = processor;
            // A detector without a processor drops the frame here without calling Detect; the
            // library's Detector instead throws IllegalStateException when a frame arrives before
            // SetProcessor.
            if (target == null) return;
            target.ReceiveDetections(new Detections(Detect(frame)));
        }

        public virtual void Release()
        {
            IProcessor old;
            lock (gate)
            {
                old = processor;
                processor = null;
            }
            old?.Release();
        }

        public interface IProcessor
        {
            void ReceiveDetections(Detections detections);
            void Release();
        }

        public class Detections : Java.Lang.Object
        {
            public Detections(SparseArray detectedItems)
            {
                DetectedItems = detectedItems;
            }

            public SparseArray DetectedItems { get; }
        }
    }

    public class Frame : Java.Lang.Object
    {
        Frame(Bitmap bitmap) { Bitmap = bitmap; }

        public Bitmap Bitmap { get; }

        public class Builder : Java.Lang.Object
        {
            Bitmap bitmap;

            public Builder SetBitmap(Bitmap image)
            {
                bitmap = image;
                return this;
            }

            public Frame Build() => new Frame(bitmap ?? throw new InvalidOperationException("Missing image data.  Call either setBitmap or setImageData to specify the image"));
        }
    }

    public class CameraSource : Java.Lang.Object
    {
        static readonly string[] imageExtensions = { ".png", ".jpg", ".jpeg", ".bmp", ".gif", ".webp" };

        readonly Detector detector;
        readonly object gate = new object();
        Timer timer;
        string lastPath;
        DateTime lastWrite;
        Bitmap lastBitmap;

        CameraSource(Detector detector) { this.detector = detector; }

        internal bool AutoFocusEnabled { get; private set; }

        /// <summary>
        /// The surface holder is ignored and nothing is drawn: frames come from the image folder on
        /// a timer, whereas the library's camera source shows its preview on the given surface.
        /// </summary>
        public CameraSource Start(ISurfaceHolder surfaceHolder)
        {
            lock (gate)
            {
                if (timer != null) return this;
                timer = new Timer(_ => SendFrame(), null, 0, 500);
            }
            return this;
        }

        public void Stop()
        {
            lock (gate)
            {
                timer?.Dispose();
                timer = null;
            }
        }

        public void Release()
        {
            Stop();
            detector.Release();
        }

        void SendFrame()
        {
            Bitmap bitmap;
            lock (gate)
            {
                if (timer == null) return;
                bitmap = NewestPicture();
            }
            if (bitmap != null) detector.ReceiveFrame(new Frame.Builder().SetBitmap(bitmap).Build());
        }

        Bitmap NewestPicture()
        {
            var folder = Path.Combine(DataFolder(), "camera");
            if (!Directory.Exists(folder)) return null;
            var newest = new DirectoryInfo(folder).EnumerateFiles()
                .Where(f => imageExtensions.Contains(f.Extension.ToLowerInvariant()))
                .OrderByDescending(f => f.LastWriteTimeUtc).FirstOrDefault();
            if (newest == null) return null;
            if (newest.FullName != lastPath || newest.LastWriteTimeUtc != lastWrite)
            {
                var bytes = File.ReadAllBytes(newest.FullName);
                lastBitmap = BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);
                lastPath = newest.FullName;
                lastWrite = newest.LastWriteTimeUtc;
            }
            return lastBitmap;
        }

        static string DataFolder()
        {
            var dir = System.Environment.GetEnvironmentVariable("APP_DATA_DIR");
            return string.IsNullOrEmpty(dir) ? Path.Combine(Directory.GetCurrentDirectory(), "data") : dir;
        }

        public class Builder : Java.Lang.Object
        {
            readonly Detector detector;
            bool autoFocus;

            public Builder(Context context, Detector detector)
            {
                this.detector = detector;
            }

            /// <summary>
            /// Only recorded for AutoFocusEnabled; no focus mode is applied here, unlike the
            /// library, which sets it on the camera.
            /// </summary>
            public Builder SetAutoFocusEnabled(bool autoFocusEnabled)
            {
                autoFocus = autoFocusEnabled;
                return this;
            }

            public CameraSource Build() => new CameraSource(detector) { AutoFocusEnabled = autoFocus };
        }
    }
}
