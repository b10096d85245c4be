// Stand-in for the Syncfusion.Pdf package: PdfGraphics (strings, lines, images), colours, brushes,
// pens and images, drawn with PDFsharp's XGraphics. Colours are opaque: a PDF colour has no alpha.
using System;
using System.IO;
using PdfSharp.Drawing;
using Syncfusion.Drawing;

namespace Syncfusion.Pdf.Graphics
{
    public struct PdfColor
    {
        internal readonly XColor Native;

        public PdfColor(Color color)
        {
            Native = XColor.FromArgb(color.R, color.G, color.B);
        }
    }

    public abstract class PdfBrush
    {
        internal abstract XBrush Native { get; }

        internal abstract XColor Color { get; }
    }

    public class PdfSolidBrush : PdfBrush
    {
        readonly XColor color;

        public PdfSolidBrush(PdfColor color)
        {
            this.color = color.Native;
        }

        public PdfSolidBrush(Color color)
            : this(new PdfColor(color))
        {
        }

        internal override XBrush Native => new XSolidBrush(color);

        internal override XColor Color => color;
    }

    public static class PdfBrushes
    {
        public static PdfBrush Black => new PdfSolidBrush(Syncfusion.Drawing.Color.FromArgb(255, 0, 0, 0));
    }

    public class PdfPen
    {
        internal readonly XPen Native;

        public PdfPen(PdfColor color, float width)
        {
            Native = new XPen(color.Native, width);
        }

        public PdfPen(PdfBrush brush, float width)
        {
            Native = new XPen(brush.Color, width);
        }
    }

    public class PdfImage
    {
        internal readonly XImage Native;

        PdfImage(XImage native)
        {
            Native = native;
        }

        /// <summary>
        /// A JPEG, PNG or BMP image, read from the stream's current position. The stream is not
        /// kept.
        /// </summary>
        public static PdfImage FromStream(Stream stream)
        {
            var copy = new MemoryStream();
            stream.CopyTo(copy);
            copy.Position = 0;
            return new PdfImage(XImage.FromStream(copy));
        }
    }

    /// <summary>
    /// Draws on one page. Coordinates are points from the top-left corner of the area inside the
    /// page margins.
    /// </summary>
    public class PdfGraphics
    {
        readonly PdfPage page;
        XGraphics native;

        internal PdfGraphics(PdfPage page)
        {
            this.page = page;
        }

        public SizeF ClientSize => new SizeF(
            page.Size.Width - page.Margins.Left - page.Margins.Right,
            page.Size.Height - page.Margins.Top - page.Margins.Bottom);

        internal XGraphics Native
        {
            get
            {
                if (native == null)
                {
                    native = XGraphics.FromPdfPage(page.Native);
                    native.TranslateTransform(page.Margins.Left, page.Margins.Top);
                }

                return native;
            }
        }

        /// <summary>
        /// Draws the text with its top-left corner at the point; each line break starts a new line.
        /// </summary>
        public void DrawString(string s, PdfFont font, PdfBrush brush, PointF point)
        {
            if (string.IsNullOrEmpty(s))
            {
                return;
            }

            var xfont = font.Native;
            var lineHeight = xfont.GetHeight();
            var y = (double)point.Y;
            foreach (var line in s.Replace("\r\n", "\n").Split('\n'))
            {
                Native.DrawString(line, xfont, brush.Native, new XPoint(point.X, y), XStringFormats.TopLeft);
                y += lineHeight;
            }
        }

        public void DrawLine(PdfPen pen, PointF point1, PointF point2)
        {
            Native.DrawLine(pen.Native, point1.X, point1.Y, point2.X, point2.Y);
        }

        public void DrawImage(PdfImage image, float x, float y, float width, float height)
        {
            Native.DrawImage(image.Native, x, y, width, height);
        }

        public void DrawImage(PdfImage image, RectangleF rectangle)
        {
            DrawImage(image, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
        }

        internal void Finish()
        {
            native?.Dispose();
            native = null;
        }
    }
}
