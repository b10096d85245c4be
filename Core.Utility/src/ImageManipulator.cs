/*
 * Wraps assignable delegates for resizing, squaring and PNG-to-JPEG conversion of image streams.
 * Each wrapper returns null when its delegate is unassigned or throws; in the second case it first
 * passes the exception text to Logger.Debug. The stream is passed to the delegate unchanged, so
 * its position and disposal are left to the delegate and the caller.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace Core.Utility
{
    public static class ImageManipulator
    {
        public static Func<Stream, int, int, Task<byte[]>> FuncResizeImage;
        public static Func<Stream, int, Task<byte[]>> FuncSquareImage;
        public static Func<Stream, Task<Stream>> FuncConvertPngToJpeg;

        public static async Task<byte[]> ResizeImageAsync(Stream stream, int width, int height)
        {
            try
            {
                if (FuncResizeImage == null)
                    return null;

                return await FuncResizeImage(stream, width, height);
            }
            catch (Exception e)
            {
                Logger.Debug(e.ToString());
                return null;
            }
        }

        public static async Task<byte[]> SquareImageAsync(Stream stream, int sideLength)
        {
            try
            {
                if (FuncSquareImage == null)
                    return null;

                return await FuncSquareImage(stream, sideLength);
            }
            catch (Exception e)
            {
                Logger.Debug(e.ToString());
                return null;
            }
        }

        public static async Task<Stream> ConvertPngToJpeg(Stream pngStream)
        {
            // A null input returns null at once, without calling the delegate. The other two
            // wrappers pass null streams on to their delegates.
            if (pngStream == null)
                return null;

            try
            {
                if (FuncConvertPngToJpeg == null)
                    return null;

                return await FuncConvertPngToJpeg(pngStream);
            }
            catch (Exception e)
            {
                Logger.Debug(e.ToString());
                return null;
            }
        }
    }
}
