// Stand-in for the Syncfusion.Pdf package: text laid out in a box (PdfTextElement, with word wrap)
// and a text web link (PdfTextWebLink, a PDF link annotation over the drawn text).
using System.Collections.Generic;
using PdfSharp.Drawing;
using Syncfusion.Drawing;
using Syncfusion.Pdf.Graphics;

namespace Syncfusion.Pdf.Graphics
{
    public enum PdfWordWrapType
    {
        Word
    }

    public class PdfStringFormat
    {
        public PdfWordWrapType WordWrap { get; set; }

        /// <summary>When true, a line that does not fit the box's height whole is not drawn.</summary>
        public bool LineLimit { get; set; } = true;
    }

    /// <summary>Where a layout ended: the page and the area the text took.</summary>
    public class PdfLayoutResult
    {
        internal PdfLayoutResult(PdfPage page, RectangleF bounds)
        {
            Page = page;
            Bounds = bounds;
        }

        public PdfPage Page { get; }

        public RectangleF Bounds { get; }
    }

    public class PdfTextElement
    {
        public PdfTextElement(string text)
        {
            Text = text;
        }

        internal string Text { get; }

        public PdfFont Font { get; set; }

        public PdfBrush Brush { get; set; }

        public PdfStringFormat StringFormat { get; set; }

        /// <summary>
        /// Draws the text from the top of the box, wrapped between words to the box's width.
        /// </summary>
        public PdfLayoutResult Draw(PdfPage page, RectangleF layoutRectangle)
        {
            var graphics = page.Graphics.Native;
            var font = Font.Native;
            var brush = (Brush ?? PdfBrushes.Black).Native;
            var lineHeight = font.GetHeight();
            var lineLimit = StringFormat?.LineLimit ?? true;

            double y = layoutRectangle.Y;
            double widest = 0;
            foreach (var line in Wrap(graphics, font, Text ?? string.Empty, layoutRectangle.Width))
            {
                if (lineLimit && layoutRectangle.Height > 0 && y + lineHeight > layoutRectangle.Y + layoutRectangle.Height)
                {
                    break;
                }

                graphics.DrawString(line, font, brush, new XPoint(layoutRectangle.X, y), XStringFormats.TopLeft);
                widest = System.Math.Max(widest, graphics.MeasureString(line, font).Width);
                y += lineHeight;
            }

            return new PdfLayoutResult(page, new RectangleF(layoutRectangle.X, layoutRectangle.Y, (float)widest, (float)(y - layoutRectangle.Y)));
        }

        static IEnumerable<string> Wrap(XGraphics graphics, XFont font, string text, float width)
        {
            foreach (var paragraph in text.Replace("\r\n", "\n").Split('\n'))
            {
                var line = string.Empty;
                foreach (var word in paragraph.Split(' '))
                {
                    var candidate = line.Length == 0 ? word : line + " " + word;
                    if (line.Length > 0 && width > 0 && graphics.MeasureString(candidate, font).Width > width)
                    {
                        yield return line;
                        line = word;
                    }
                    else
                    {
                        line = candidate;
                    }
                }

                yield return line;
            }
        }
    }
}

namespace Syncfusion.Pdf.Interactive
{
    public class PdfTextWebLink
    {
        public string Url { get; set; }

        public string Text { get; set; }

        public PdfFont Font { get; set; }

        public PdfBrush Brush { get; set; }

        /// <summary>
        /// Draws the text with its top-left corner at the point and makes the text's area a link to
        /// Url.
        /// </summary>
        public void DrawTextWebLink(PdfPage page, PointF location)
        {
            var graphics = page.Graphics;
            graphics.DrawString(Text, Font, Brush ?? PdfBrushes.Black, location);

            var size = graphics.Native.MeasureString(Text ?? string.Empty, Font.Native);
            // A link annotation's area is in PDF page space: from the page's bottom-left corner.
            var left = page.Margins.Left + location.X;
            var top = page.Margins.Top + location.Y;
            var bottom = page.Size.Height - top - size.Height;
            page.Native.AddWebLink(new PdfSharp.Pdf.PdfRectangle(new XRect(left, bottom, size.Width, size.Height)), Url);
        }
    }
}
