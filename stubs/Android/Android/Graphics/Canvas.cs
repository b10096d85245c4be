// Stand-in for Mono.Android's Android.Graphics drawing types: Canvas, Paint, PorterDuff modes and
// rectangles, drawing on SkiaSharp.
using SkiaSharp;

namespace Android.Graphics
{
    public class Canvas : Java.Lang.Object
    {
        readonly SKCanvas native;

        public Canvas(Bitmap bitmap)
        {
            native = new SKCanvas(bitmap.Native);
        }

        public void DrawARGB(int a, int r, int g, int b)
            => native.DrawColor(new Color(r, g, b, a).ToSK(), SKBlendMode.SrcOver);

        public void DrawRect(Rect r, Paint paint)
        {
            using var p = paint.ToSK();
            native.DrawRect(r.ToSK(), p);
        }

        public void DrawRoundRect(RectF rect, float rx, float ry, Paint paint)
        {
            using var p = paint.ToSK();
            native.DrawRoundRect(rect.ToSK(), rx, ry, p);
        }

        // src (null for the whole bitmap) is scaled into dst.
        public void DrawBitmap(Bitmap bitmap, Rect src, Rect dst, Paint paint)
        {
            using var p = paint?.ToSK() ?? new SKPaint();
            var source = src?.ToSK() ?? new SKRect(0, 0, bitmap.Width, bitmap.Height);
            var sampling = paint != null && paint.FilterBitmap ? new SKSamplingOptions(SKFilterMode.Linear) : new SKSamplingOptions(SKFilterMode.Nearest);
            native.DrawBitmap(bitmap.Native, source, dst.ToSK(), sampling, p);
        }

        public int Save() => native.Save();

        /// <summary>
        /// SkiaSharp ignores extra restores beyond the saves, while Android's restore throws
        /// IllegalStateException on such underflow.
        /// </summary>
        public void Restore() => native.Restore();

        public void Translate(float dx, float dy) => native.Translate(dx, dy);

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                native.Flush();
                native.Dispose();
            }
        }
    }

    public class Paint : Java.Lang.Object
    {
        Style style = Style.Fill;
        Xfermode xfermode;

        public bool AntiAlias { get; set; }

        public bool FilterBitmap { get; set; } = true;

        public Color Color { get; set; } = new Color(unchecked((int)0xff000000));

        public void SetStyle(Style style) => this.style = style;

        public Xfermode SetXfermode(Xfermode xfermode) => this.xfermode = xfermode;

        internal SKPaint ToSK() => new SKPaint
        {
            IsAntialias = AntiAlias,
            Color = Color.ToSK(),
            Style = style.Native,
            BlendMode = (xfermode as PorterDuffXfermode)?.Mode.Native ?? SKBlendMode.SrcOver,
        };

        public sealed class Style : Java.Lang.Object
        {
            Style(SKPaintStyle native) { Native = native; }

            internal SKPaintStyle Native { get; }

            public static Style Fill { get; } = new Style(SKPaintStyle.Fill);
            public static Style Stroke { get; } = new Style(SKPaintStyle.Stroke);
            public static Style FillAndStroke { get; } = new Style(SKPaintStyle.StrokeAndFill);
        }
    }

    public class Xfermode : Java.Lang.Object
    {
    }

    public class PorterDuffXfermode : Xfermode
    {
        public PorterDuffXfermode(PorterDuff.Mode mode)
        {
            Mode = mode;
        }

        internal PorterDuff.Mode Mode { get; }
    }

    public class PorterDuff : Java.Lang.Object
    {
        public sealed class Mode : Java.Lang.Object
        {
            Mode(SKBlendMode native) { Native = native; }

            internal SKBlendMode Native { get; }

            public static Mode Clear { get; } = new Mode(SKBlendMode.Clear);
            public static Mode Src { get; } = new Mode(SKBlendMode.Src);
            public static Mode SrcOver { get; } = new Mode(SKBlendMode.SrcOver);
            public static Mode SrcIn { get; } = new Mode(SKBlendMode.SrcIn);
            public static Mode DstIn { get; } = new Mode(SKBlendMode.DstIn);
        }
    }

    public sealed class Rect : Java.Lang.Object
    {
        public Rect() { }

        public Rect(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Left { get; set; }
        public int Top { get; set; }
        public int Right { get; set; }
        public int Bottom { get; set; }

        public int Width() => Right - Left;
        public int Height() => Bottom - Top;

        internal SKRect ToSK() => new SKRect(Left, Top, Right, Bottom);
    }

    public sealed class RectF : Java.Lang.Object
    {
        public RectF(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public RectF(Rect r) : this(r.Left, r.Top, r.Right, r.Bottom) { }

        public float Left { get; set; }
        public float Top { get; set; }
        public float Right { get; set; }
        public float Bottom { get; set; }

        internal SKRect ToSK() => new SKRect(Left, Top, Right, Bottom);
    }

    public enum Format
    {
        Unknown = 0,
        Rgba8888 = 1,
        Rgbx8888 = 2,
        Rgb888 = 3,
        Rgb565 = 4,
        Opaque = -1,
        Transparent = -2,
        Translucent = -3,
    }
}
