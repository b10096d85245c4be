/*
 * Re-encodes images as JPEG at quality 80, optionally after resizing or squaring them. SquareImage
 * pads a decoded image to a square of background colour before scaling, so nothing is cropped.
 * ResizeImage scales to exactly the given width and height without keeping the aspect ratio.
 * ConvertPngToJpeg reads the whole stream into memory before decoding it.
 */
using System;
using System.IO;

using Android.Graphics;

namespace Core.Utility.Services
{
	public static class ImageManipulatorNative
	{
        public static Stream ConvertPngToJpeg(Stream stream)
        {
            byte[] data = new byte[stream.Length];
            stream.Read(data, 0, data.Length);

            var bitmap = BitmapFactory.DecodeByteArray(data, 0, data.Length);
            var newStream = new MemoryStream();

            bitmap.Compress(Bitmap.CompressFormat.Jpeg, 80, newStream);
            return newStream;
        }

        public static byte[] SquareImage(byte[] imageData, int sideLength)
        {
            Bitmap newBitmap =
                 GetSquaredImageByNoCropping(
                 BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length), sideLength, Color.White);
            using (var memoryStream = new MemoryStream())
            {
                newBitmap.Compress(Bitmap.CompressFormat.Jpeg, 80, memoryStream);
                return memoryStream.ToArray();
            }
        }

        public static byte[] ResizeImage(byte[] imageData, float width, float height)
        {
            Bitmap newBitmap = Bitmap.CreateScaledBitmap(
                BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length), (int)width, (int)height, false);
            using (var memoryStream = new MemoryStream())
            {
                newBitmap.Compress(Bitmap.CompressFormat.Jpeg, 80, memoryStream);
                return memoryStream.ToArray();
            }
        }

        /// <param name="color">background color</param>
        public static Bitmap GetSquaredImageByNoCropping(Bitmap bmp, int sideLength, Color color)
        {
            // The longer side sets the square; a 300 by 200 image gets a 300 by 300 canvas.
            int squareSideLength = Math.Max(bmp.Width, bmp.Height);

            if (bmp.Width == bmp.Height)
            {
                // A square image is only scaled down, never up; a smaller one is returned as the
                // same object.
                if (squareSideLength > sideLength)
                {
                    return Bitmap.CreateScaledBitmap(bmp,
                        sideLength, sideLength, true);
                }
                else return bmp;
            }

            Bitmap output = Bitmap.CreateBitmap(squareSideLength,
                squareSideLength, Bitmap.Config.Argb8888);
            Canvas canvas = new Canvas(output);

            int pixelFillerRadius = 0;

            Paint paint = new Paint();
            Rect rect = new Rect(0, 0, output.Width, output.Height);

            bool IsSquareSideIsBitmapHeight = (squareSideLength == bmp.Height);
            int left = 0, top = 0;

            // Only the shorter dimension is offset: for 300 by 200, top is (300 − 200) / 2 = 50
            // and the paste rect spans (0, 50) to (300, 250).
            if (IsSquareSideIsBitmapHeight)
                left = (squareSideLength - bmp.Width) / 2;
            else top = (squareSideLength - bmp.Height) / 2;

            // The destination matches the bitmap's own size at the offset, so the image is padded
            // rather than stretched.
            Rect pasteRect = new Rect(left, top, left + bmp.Width, top + bmp.Height);
            RectF rectF = new RectF(rect);

            paint.AntiAlias = true;
            paint.Color = color;
            paint.SetStyle(Paint.Style.Fill);
            // The canvas is cleared to transparent, then filled with the background colour using a
            // zero-radius rounded rect, which is a plain rectangle.
            canvas.DrawARGB(0, 0, 0, 0);

            canvas.DrawRoundRect(rectF, pixelFillerRadius, pixelFillerRadius, paint);
            // SrcIn draws the bitmap only where the fill already covers, which here is the whole
            // square, so the bands outside the paste rect keep the fill colour.
            paint.SetXfermode(new PorterDuffXfermode(PorterDuff.Mode.SrcIn));
            canvas.DrawBitmap(bmp, new Rect(0, 0, bmp.Width, bmp.Height), pasteRect, paint);

            // A side length of 150 scales the 300-pixel square down to 150 by 150.
            if (squareSideLength > sideLength)
            {
                return Bitmap.CreateScaledBitmap(output,
                        sideLength, sideLength, true);
            }
            return Bitmap.CreateBitmap(output);
        }

    }
}
