// Stand-in for the Syncfusion.Pdf package: PdfDocument, its page settings and pages, on a PDFsharp
// document. A page's drawing area starts inside the margins that the page settings held when the page
// was added.
using System.Collections.Generic;
using System.IO;
using PdfSharp.Drawing;
using Syncfusion.Drawing;
using Syncfusion.Pdf.Graphics;

namespace Syncfusion.Pdf
{
    public static class PdfPageSize
    {
        public static readonly SizeF A4 = new SizeF(595, 842);
    }

    public class PdfPageSettings
    {
        public SizeF Size { get; set; } = PdfPageSize.A4;

        public PdfMargins Margins { get; } = new PdfMargins();
    }

    public class PdfDocument
    {
        internal readonly PdfSharp.Pdf.PdfDocument Native = new PdfSharp.Pdf.PdfDocument();

        public PdfDocument()
        {
            Pages = new PdfDocumentPageCollection(this);
        }

        public PdfPageSettings PageSettings { get; } = new PdfPageSettings();

        public PdfDocumentPageCollection Pages { get; }

        /// <summary>
        /// Writes the whole PDF into the stream, which stays open.
        /// </summary>
        public void Save(Stream stream)
        {
            foreach (var page in Pages.All)
            {
                page.FinishDrawing();
            }

            Native.Save(stream, false);
            stream.Flush();
        }

        /// <summary>
        /// The completely flag is ignored: both values dispose the PDFsharp document in this stub,
        /// as Syncfusion does for true.
        /// </summary>
        public void Close(bool completely)
        {
            Native.Dispose();
        }
    }

    public class PdfDocumentPageCollection
    {
        readonly PdfDocument document;
        internal readonly List<PdfPage> All = new List<PdfPage>();

        internal PdfDocumentPageCollection(PdfDocument document)
        {
            this.document = document;
        }

        public PdfPage Add()
        {
            var settings = document.PageSettings;
            var native = document.Native.AddPage();
            native.Width = XUnit.FromPoint(settings.Size.Width);
            native.Height = XUnit.FromPoint(settings.Size.Height);
            var page = new PdfPage(native, settings.Size, settings.Margins.Copy());
            All.Add(page);
            return page;
        }
    }

    public class PdfPage
    {
        internal readonly PdfSharp.Pdf.PdfPage Native;
        internal readonly SizeF Size;
        internal readonly PdfMargins Margins;
        PdfGraphics graphics;

        internal PdfPage(PdfSharp.Pdf.PdfPage native, SizeF size, PdfMargins margins)
        {
            Native = native;
            Size = size;
            Margins = margins;
        }

        public PdfGraphics Graphics => graphics ?? (graphics = new PdfGraphics(this));

        internal void FinishDrawing()
        {
            graphics?.Finish();
        }
    }
}

namespace Syncfusion.Pdf.Graphics
{
    public class PdfMargins
    {
        /// <summary>
        /// The single sides are internal here, so callers can set margins only through All;
        /// Syncfusion exposes Left, Top, Right and Bottom publicly.
        /// </summary>
        internal float Left { get; private set; } = 40;
        internal float Top { get; private set; } = 40;
        internal float Right { get; private set; } = 40;
        internal float Bottom { get; private set; } = 40;

        /// <summary>Sets the four margins at once.</summary>
        public float All
        {
            set
            {
                Left = Top = Right = Bottom = value;
            }
        }

        internal PdfMargins Copy()
        {
            return new PdfMargins { Left = Left, Top = Top, Right = Right, Bottom = Bottom };
        }
    }
}
