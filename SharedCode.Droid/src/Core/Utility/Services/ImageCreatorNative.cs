/*
 * Renders a Xamarin.Forms view off screen into a JPEG. The view gets a native renderer and is laid
 * out at the requested size, then drawn onto a bitmap canvas and compressed at quality 100. The
 * result comes back either as a stream or as an ImageSource.
 */
using System.IO;
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;
using Xamarin.Forms.Platform.Android;

namespace Core.Utility.Services
{
    public static class ImageCreatorNative
    {
        public static Stream CreateImageStreamFromView(View view, float width, float height)
        {
            using (var nativeView = ConvertFormsToNative(view, new Rectangle
                                                            {
                                                                Width = width,
                                                                Height = height
                                                            }))
            using (Bitmap nativeBitmap = ConvertViewGroupToBitmap(nativeView))
            using (MemoryStream stream = new MemoryStream())
            {
                nativeBitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
                // The inner stream is disposed on leaving the using block, so a new stream over a
                // copy of its bytes is returned.
                return new MemoryStream(stream.ToArray());
            }
        }

        public static ImageSource CreateImageSourceFromView(View view, float width, float height)
        {
            using (var nativeView = ConvertFormsToNative(view, new Rectangle
            {
                Width = width,
                Height = height
            }))
            using (Bitmap nativeBitmap = ConvertViewGroupToBitmap(nativeView))
            using (MemoryStream stream = new MemoryStream())
            {
                nativeBitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);

                byte[] imageBytes = stream.ToArray();
                // The factory wraps the captured byte array in a fresh stream on each call, so the
                // source can be read more than once.
                return ImageSource.FromStream(() => { return new MemoryStream(imageBytes); });
            }
        }

        private static Bitmap ConvertViewGroupToBitmap(AViewGroup view)
        {
            // These sizes are only set after Layout has run, so ConvertFormsToNative must come
            // first.
            int width = view.Width;
            int height = view.Height;

            Bitmap bitmap = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);

            Canvas canvas = new Canvas(bitmap);
            view.Draw(canvas);

            return bitmap;
        }

        /** Converts a Xamarin Forms View to a native view group
         *  and lays it out with a given size.
         */
        public static AViewGroup ConvertFormsToNative(Xamarin.Forms.View view, Rectangle size)
        {
            var vRenderer = Xamarin.Forms.Platform.Android.Platform.CreateRenderer(view);
            var viewGroup = vRenderer.ViewGroup;

            vRenderer.Tracker.UpdateLayout();

            // Fractional sizes are truncated, so 200.7 by 100.2 lays out as 200 by 100.
            var layoutParams = new AViewGroup.LayoutParams((int)size.Width, (int)size.Height);
            viewGroup.LayoutParameters = layoutParams;

            view.Layout(size);
            // The native bounds come from the size argument, so they match the Forms layout.
            viewGroup.Layout(0, 0, (int)size.Width, (int)size.Height);

            return viewGroup;
        }
    }
}
