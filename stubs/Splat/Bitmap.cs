// Stand-in for the bitmap part of the Splat package: BitmapLoader.Current makes and decodes bitmaps and IBitmap
// saves them, encoded by SkiaSharp.
using System;
using System.IO;
using System.Threading.Tasks;
using SkiaSharp;

namespace Splat
{
    public enum CompressedBitmapFormat
    {
        Png
    }

    public interface IBitmap : IDisposable
    {
        /// <summary>
        /// Encodes the bitmap into the stream. Quality runs from 0 to 1 and matters only for lossy
        /// formats.
        /// </summary>
        Task Save(CompressedBitmapFormat format, float quality, Stream target);
    }

    public interface IBitmapLoader
    {
        /// <summary>A blank (fully transparent) bitmap of that size.</summary>
        IBitmap Create(float width, float height);

        /// <summary>Decodes a bitmap from the stream at its own size (no caller asks for another).</summary>
        Task<IBitmap> Load(Stream sourceStream, float? desiredWidth, float? desiredHeight);
    }

    public static class BitmapLoader
    {
        public static IBitmapLoader Current { get; } = new SkiaBitmapLoader();
    }

    class SkiaBitmapLoader : IBitmapLoader
    {
        public IBitmap Create(float width, float height)
        {
            var bitmap = new SKBitmap((int)width, (int)height, SKColorType.Rgba8888, SKAlphaType.Premul);
            bitmap.Erase(SKColors.Transparent);
            return new SkiaBitmap(bitmap);
        }

        public Task<IBitmap> Load(Stream sourceStream, float? desiredWidth, float? desiredHeight)
        {
            return Task.FromResult<IBitmap>(new SkiaBitmap(SKBitmap.Decode(sourceStream)));
        }
    }

    class SkiaBitmap : IBitmap
    {
        readonly SKBitmap bitmap;

        public SkiaBitmap(SKBitmap bitmap)
        {
            this.bitmap = bitmap;
        }

        public Task Save(CompressedBitmapFormat format, float quality, Stream target)
        {
            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }

            using (var data = bitmap.Encode(SKEncodedImageFormat.Png, (int)Math.Round(quality * 100)))
            {
                data.SaveTo(target);
            }

            target.Flush();
            return Task.CompletedTask;
        }

        public void Dispose()
        {
            bitmap.Dispose();
        }
    }
}
