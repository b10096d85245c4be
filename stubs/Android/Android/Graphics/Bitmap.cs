// Stand-in for Mono.Android's Android.Graphics bitmaps: Bitmap and BitmapFactory on SkiaSharp.
using System;
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    public sealed class Bitmap : Java.Lang.Object
    {
        internal Bitmap(SKBitmap native)
        {
            Native = native;
        }

        internal SKBitmap Native { get; private set; }

        public int Width => Native.Width;

        public int Height => Native.Height;

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            if (width <= 0 || height <= 0)
                throw new Java.Lang.IllegalArgumentException("width and height must be > 0");
            var native = new SKBitmap(new SKImageInfo(width, height, config.ColorType, SKAlphaType.Premul));
            native.Erase(SKColors.Transparent);
            return new Bitmap(native);
        }

        public static Bitmap CreateBitmap(Bitmap src) => new Bitmap(src.Native.Copy());

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            if (dstWidth <= 0 || dstHeight <= 0)
                throw new Java.Lang.IllegalArgumentException("width and height must be > 0");
            var sampling = filter ? new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear) : new SKSamplingOptions(SKFilterMode.Nearest);
            return new Bitmap(src.Native.Resize(new SKImageInfo(dstWidth, dstHeight, src.Native.ColorType, src.Native.AlphaType), sampling));
        }

        // ARGB values of a rectangle of pixels, row by row (stride values apart).
        public void GetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
        {
            // No bounds are checked first. Android's getPixels throws IllegalArgumentException or
            // ArrayIndexOutOfBoundsException before copying when the rectangle or the array is out
            // of range.
            for (var row = 0; row < height; row++)
                for (var col = 0; col < width; col++)
                    pixels[offset + row * stride + col] = unchecked((int)(uint)Native.GetPixel(x + col, y + row));
        }

        // JPEG has no alpha: transparent pixels come out black, as Android's encoder makes them.
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            using var image = SKImage.FromBitmap(Native);
            // A quality outside 0 to 100 is clamped here, while Android's compress throws
            // IllegalArgumentException for it.
            using var data = image.Encode(format.Format, Math.Clamp(quality, 0, 100));
            if (data == null) return false;
            data.SaveTo(stream);
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Native?.Dispose();
                Native = null;
            }
        }

        public sealed class Config : Java.Lang.Object
        {
            Config(SKColorType colorType) { ColorType = colorType; }

            internal SKColorType ColorType { get; }

            public static Config Argb8888 { get; } = new Config(SKImageInfo.PlatformColorType);
        }

        public sealed class CompressFormat : Java.Lang.Object
        {
            CompressFormat(SKEncodedImageFormat format) { Format = format; }

            internal SKEncodedImageFormat Format { get; }

            public static CompressFormat Jpeg { get; } = new CompressFormat(SKEncodedImageFormat.Jpeg);
            public static CompressFormat Png { get; } = new CompressFormat(SKEncodedImageFormat.Png);
            public static CompressFormat Webp { get; } = new CompressFormat(SKEncodedImageFormat.Webp);
        }
    }

    public class BitmapFactory : Java.Lang.Object
    {
        // Null when the bytes are not an image, as on Android.
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            var native = SKBitmap.Decode(new ReadOnlySpan<byte>(data, offset, length));
            return native == null ? null : new Bitmap(native);
        }

        // The headless app has no drawable files, so a resource never decodes.
        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id) => null;
    }
}
