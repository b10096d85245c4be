/*
 * Wraps assignable delegates that render a Xamarin.Forms View at a given width and height, either
 * as an ImageSource or as a Stream. Each wrapper returns null when its delegate is unassigned. It
 * also returns null when the delegate throws, after passing the exception text to Logger.Debug. A
 * caller cannot tell these two cases apart.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Core.Utility
{
    public static class ImageCreator
    {
        public static Func<View, int, int, Task<ImageSource>> FuncCreateImage;
        public static Func<View, int, int, Task<Stream>> FuncCreateImageStream;

        public static async Task<ImageSource> CreateImageAsync(View view, int width, int height)
        {
            try
            {
                if (FuncCreateImage == null)
                    return null;

                return await FuncCreateImage(view, width, height);
            }
            catch (Exception e)
            {
                Logger.Debug(e.ToString());
                return null;
            }
        }

        public static async Task<Stream> CreateImageStreamAsync(View view, int width, int height)
        {
            try
            {
                if(FuncCreateImageStream == null)
                    return null;

                return await FuncCreateImageStream(view, width, height);
            }
            catch (Exception e)
            {
                Logger.Debug(e.ToString());
                return null;
            }
        }
    }
}
