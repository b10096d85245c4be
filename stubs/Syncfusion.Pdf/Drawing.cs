// Stand-in for the Syncfusion.Pdf package: the Syncfusion.Drawing value types (Color, PointF, SizeF,
// RectangleF) that the PDF calls take. Units are PDF points.
namespace Syncfusion.Drawing
{
    public struct Color
    {
        internal byte A { get; }
        internal byte R { get; }
        internal byte G { get; }
        internal byte B { get; }

        Color(int alpha, int red, int green, int blue)
        {
            A = (byte)alpha;
            R = (byte)red;
            G = (byte)green;
            B = (byte)blue;
        }

        public static Color FromArgb(int alpha, int red, int green, int blue)
        {
            return new Color(alpha, red, green, blue);
        }
    }

    public struct PointF
    {
        public PointF(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; set; }

        public float Y { get; set; }
    }

    public struct SizeF
    {
        public SizeF(float width, float height)
        {
            Width = width;
            Height = height;
        }

        public float Width { get; set; }

        public float Height { get; set; }
    }

    public struct RectangleF
    {
        public RectangleF(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public RectangleF(PointF location, SizeF size)
            : this(location.X, location.Y, size.Width, size.Height)
        {
        }

        /// <summary>
        /// Unlike Syncfusion's RectangleF, whose position and size are public and settable, these
        /// are internal and read-only, so callers set them only through a constructor.
        /// </summary>
        internal float X { get; }
        internal float Y { get; }
        internal float Width { get; }
        internal float Height { get; }
    }
}
