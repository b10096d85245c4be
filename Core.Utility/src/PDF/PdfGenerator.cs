/*
 * Builds a one-page A4 PDF report from a PdfModel with the Syncfusion PDF library and saves it to
 * a file. GetPdfDocument draws everything top to bottom on one page, carrying a running yPosition
 * that each block advances by fixed amounts; no further pages are ever added. The two public
 * methods differ only in what they hand back: GeneratePDFAsync closes the file and returns its
 * path, while GeneratePDFSteamAsync returns the still-open stream. GetFileAsStreamAsync picks
 * where the file is written based on the platform and Android target SDK.
 */
using Syncfusion.Drawing;
using Core.Utility;
using System.IO;
using PCLStorage;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Interactive;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Core.Utility.Services;
using System.Globalization;
using Core.Utility.Extentions;

namespace Core.Utility.PDF
{
    public static class PdfGenerator
    {
        /// <summary>
        /// Opaque colours shared by the drawing calls; green marks the title, section headings and
        /// the rule under the title.
        /// </summary>
        static Color gray = Color.FromArgb(255, 77, 77, 77);
        static Color black = Color.FromArgb(255, 0, 0, 0);
        static Color white = Color.FromArgb(255, 255, 255, 255);
        static Color green = Color.FromArgb(255, 31, 86, 49);

        /// <summary>
        /// Lays out the document, writes it to the file chosen by GetFileAsStreamAsync, then closes
        /// both the document and the stream before returning the stream's Name, which is the saved
        /// file's path.
        /// </summary>
        public static async Task<string> GeneratePDFAsync(string fileName, PdfModel pdfModel)
        {
            PdfDocument document = GetPdfDocument(pdfModel);
            FileStream fileStream = await GetFileAsStreamAsync(fileName);
            document.Save(fileStream);
            // Close(true) also releases the document's resources, so the document must not be used
            // after this.
            document.Close(true);
            fileStream.Close();
            return fileStream.Name;
        }

        /// <summary>
        /// On Android with a target SDK of 30 or higher the file is created through FileManager in
        /// the app directory; otherwise it goes into the report folder via PCLStorage. Both routes
        /// strip special characters from fileName and add the .pdf extension.
        /// </summary>
        private static async Task<FileStream> GetFileAsStreamAsync(string fileName)
        {
            if (DeviceManager.IsAndroid && AppInfoHelper.TargetSDKVersion >= 30)
            {
                return FileManager.CreateFileAtAppDirectory(fileName.ReplaceSpecialCharacters() + ".pdf");
            }
            else
            {
                IFile fileFile = await GetPdfFileAsync(fileName);
                // The as cast yields null unless the opened stream is a FileStream.
                return await fileFile.OpenAsync(PCLStorage.FileAccess.ReadAndWrite) as FileStream;
            }
        }

        /// <summary>
        /// Works like GeneratePDFAsync, but leaves the stream open and returns it, so the caller
        /// owns it and must close it.
        /// </summary>
        public static async Task<Stream> GeneratePDFSteamAsync(string fileName, PdfModel pdfModel)
        {
            PdfDocument document = GetPdfDocument(pdfModel);
            FileStream fileStream = await GetFileAsStreamAsync(fileName);
            document.Save(fileStream);
            document.Close(true);
            return fileStream;
        }

        /// <summary>
        /// Draws the whole report onto one page. yPosition is the top of the next item; labels
        /// start at x 50, values at x 150 (and 225 for a second value), and row separators run from
        /// x 30 to 320, leaving room for the profile image at x 340.
        /// </summary>
        static PdfDocument GetPdfDocument(PdfModel pdfModel)
        {
            PdfDocument document = new PdfDocument();//Create PDF File
            document.PageSettings.Size = PdfPageSize.A4; // Set the page size
            // With zero margins the coordinates below are measured from the edge of the page.
            document.PageSettings.Margins.All = 0; // Set margin to page

            int yPosition = 50;
            int padding = 12;
            int minimumPadding = 5;
            int smallFontSize = 10;
            int mediumFontSize = 8;

            PdfPage page = document.Pages.Add();//Add a page to the document
            PdfGraphics graphics = page.Graphics;

            // All five fonts read from this one embedded arialuni.ttf resource stream;
            // GetManifestResourceStream returns null if the resource name does not match.
            Stream fontStream = typeof(PdfGenerator).GetTypeInfo().Assembly.GetManifestResourceStream("Core.Utility.Fonts.arialuni.ttf"); // Get font mannifest from embeded resource
            PdfFont fontLarge = new PdfTrueTypeFont(fontStream, smallFontSize, PdfFontStyle.Bold);//Create font
            PdfFont font = new PdfTrueTypeFont(fontStream, mediumFontSize, PdfFontStyle.Bold);//Create font
            PdfFont fontRegular = new PdfTrueTypeFont(fontStream, mediumFontSize);
            PdfFont fontBold = new PdfTrueTypeFont(fontStream, mediumFontSize, PdfFontStyle.Bold);
            PdfFont fontSmall = new PdfTrueTypeFont(fontStream, mediumFontSize);

            graphics.DrawString(pdfModel.Title, fontLarge, new PdfSolidBrush(new PdfColor(green)), new PointF(50, yPosition));
            // The timestamp uses the invariant culture, so month names and the time format stay
            // the same whatever the device locale; the trailing space in the date format separates
            // it from the time.
            graphics.DrawString($"{StringService.GetLocalizedString("pdf_template_prepared_at")}" + " " + $"{DateTime.Now.ToString("MMMM dd, yyyy ", CultureInfo.InvariantCulture)}" + $"{DateTime.Now.ToString("t", CultureInfo.InvariantCulture)}", fontRegular, new PdfSolidBrush(black), new PointF(380, yPosition));
            yPosition += 20;

            PdfPen bottomBorderPen = new PdfPen(new PdfColor(green), 2.0f);
            graphics.DrawLine(bottomBorderPen, new PointF(30, yPosition), new PointF(565, yPosition));
            yPosition += 20;

            // At this point yPosition is 90: title at 50, green rule at 70, this heading at 90;
            // the separator below it and the top of the profile image sit at 102.
            graphics.DrawString(StringService.GetLocalizedString("pdf_description_cap"), font, new PdfSolidBrush(green), new PointF(50, yPosition));
            yPosition += padding;

            PdfPen nodePen = new PdfPen(PdfBrushes.Black, 0.5f);
            graphics.DrawLine(nodePen, new PointF(30, yPosition), new PointF(320, yPosition));

            //Add asset image to PDF
            if (pdfModel.ProfileImageStream != null)
            {
                // The 200 by 200 point image does not advance yPosition, so the description rows
                // are drawn beside it.
                graphics.DrawImage(PdfImage.FromStream(pdfModel.ProfileImageStream), 340, yPosition, 200, 200);
            }

            yPosition += padding;

            // Each description row takes 17 points (12 padding plus 5 minimum padding); three rows
            // starting at 114 end at 165, and the results heading then lands at 185.
            if (pdfModel.Description != null && pdfModel.Description.Count > 0)
            {
                int count = 0;
                foreach (KeyValuePair<string, string> item in pdfModel.Description)
                {
                    // The two temperature type entries stay out of the table; when
                    // IsSmartRock3Sensor is set they are drawn as column headings in the test
                    // results section instead.
                    if (!(item.Key == "temperature_type_cable" || item.Key == "temperature_type_body"))
                    {
                        graphics.DrawString(item.Key, fontBold, new PdfSolidBrush(black), new PointF(50, yPosition));
                        graphics.DrawString(item.Value, fontSmall, new PdfSolidBrush(black), new PointF(150, yPosition));
                        yPosition += padding;

                        // A separator follows each drawn row until count reaches the dictionary's
                        // entry count minus one; count only advances for drawn rows, while that
                        // limit also counts the two skipped temperature keys.
                        if (count < pdfModel.Description.Count - 1)
                        {
                            graphics.DrawLine(nodePen, new PointF(30, yPosition), new PointF(320, yPosition));
                        }

                        yPosition += minimumPadding;
                        count++;
                    }
                }
            }

            yPosition += 20;
            graphics.DrawString(StringService.GetLocalizedString("pdf_test_results_cap"), font, new PdfSolidBrush(green), new PointF(50, yPosition));
            // With IsSmartRock3Sensor set, Description must hold both temperature type keys or the
            // indexer throws KeyNotFoundException; the two labels head the value columns at x 150
            // and 225.
            if (pdfModel.IsSmartRock3Sensor)
            {
                graphics.DrawString(pdfModel.Description["temperature_type_cable"], font, new PdfSolidBrush(black), new PointF(150, yPosition));
                graphics.DrawString(pdfModel.Description["temperature_type_body"], font, new PdfSolidBrush(black), new PointF(225, yPosition));
            }
            yPosition += padding;

            graphics.DrawLine(nodePen, new PointF(30, yPosition), new PointF(320, yPosition));
            yPosition += padding;

            if (pdfModel.TestResult != null && pdfModel.TestResult.Count > 0)
            {
                int count = 0;
                // Every result list needs at least one entry, since Value[0] throws
                // ArgumentOutOfRangeException on an empty list; with IsSmartRock3Sensor set and
                // two or more values, the first two fill both columns, otherwise only the first is
                // shown.
                foreach (KeyValuePair<string, List<string>> item in pdfModel.TestResult.ToList())
                {
                    graphics.DrawString(item.Key, fontBold, new PdfSolidBrush(black), new PointF(50, yPosition));
                    if (pdfModel.IsSmartRock3Sensor && item.Value.Count > 1)
                    {
                        graphics.DrawString(item.Value[0], fontSmall, new PdfSolidBrush(black), new PointF(150, yPosition));
                        graphics.DrawString(item.Value[1], fontSmall, new PdfSolidBrush(black), new PointF(225, yPosition));
                    }
                    else
                    {
                        graphics.DrawString(item.Value[0], fontSmall, new PdfSolidBrush(black), new PointF(150, yPosition));
                    }
                    yPosition += padding;

                    if (count < pdfModel.TestResult.Count - 1)
                    {
                        graphics.DrawLine(nodePen, new PointF(30, yPosition), new PointF(320, yPosition));
                    }
                    yPosition += minimumPadding;

                    count++;
                }
            }

            yPosition += 15;

            // Without a combined temperature and humidity chart, the page shows a full-width
            // temperature chart and, below it, the maturity and strength charts side by side;
            // otherwise that single combined chart fills the area.
            if (pdfModel.TemperatureHumidityImageStream == null)
            {
                graphics.DrawString(StringService.GetLocalizedString("pdf_temperature_cap"), font, new PdfSolidBrush(green), new PointF(270, yPosition));
                yPosition += padding;

                //Chart is in the middle
                graphics.DrawLine(nodePen, new PointF(30, yPosition), new PointF(565, yPosition));
                yPosition += 3;
                if (pdfModel.TemperatureImageStream != null)
                    graphics.DrawImage(PdfImage.FromStream(pdfModel.TemperatureImageStream), new RectangleF(new PointF(50, yPosition), new Syncfusion.Drawing.SizeF(495, 200)));
                // The 200-point advance happens even when there is no temperature chart, so the
                // space stays reserved.
                yPosition += 200;

                if (pdfModel.MaturityImageStream != null)
                {
                    graphics.DrawString(StringService.GetLocalizedString("pdf_maturity_cap"), font, new PdfSolidBrush(green), new PointF(150, yPosition));
                }
                yPosition += padding; //Chart and field


                if (pdfModel.MaturityImageStream != null)
                {
                    graphics.DrawLine(nodePen, new PointF(30, yPosition), new PointF(280, yPosition));
                }
                yPosition += 3;

                if (pdfModel.MaturityImageStream != null)
                {
                    graphics.DrawImage(PdfImage.FromStream(pdfModel.MaturityImageStream), 30, yPosition, 230, 150);
                }

                // Steps back the 15 points (padding plus 3) just added for the maturity column, so
                // the strength caption, rule and chart line up with it in the right-hand column.
                yPosition -= (padding + 3);
                if (pdfModel.StrengthImageStream != null)
                {
                    graphics.DrawString(StringService.GetLocalizedString("pdf_strength_cap"), font, new PdfSolidBrush(green), new PointF(415, yPosition));
                }
                yPosition += padding; //Chart and field

                if (pdfModel.StrengthImageStream != null)
                {
                    graphics.DrawLine(nodePen, new PointF(300, yPosition), new PointF(545, yPosition));
                }
                yPosition += 3;

                if (pdfModel.StrengthImageStream != null)
                {
                    graphics.DrawImage(PdfImage.FromStream(pdfModel.StrengthImageStream), 300, yPosition, 230, 150);
                }
                yPosition += padding;
            }
            else
            {
                graphics.DrawString(StringService.GetLocalizedString("pdf_temperature_cap") + " and " + StringService.GetLocalizedString("all_humidity_uppercase"), font, new PdfSolidBrush(green), new PointF(270, yPosition));
                yPosition += padding;

                //Chart is in the middle
                graphics.DrawLine(nodePen, new PointF(30, yPosition), new PointF(565, yPosition));
                yPosition += padding;

                if (pdfModel.TemperatureHumidityImageStream != null)
                    graphics.DrawImage(PdfImage.FromStream(pdfModel.TemperatureHumidityImageStream), new RectangleF(new PointF(50, yPosition), new Syncfusion.Drawing.SizeF(500, 400)));

                yPosition += padding;
            }

            // The footer ignores the running position and sits 16 points above the bottom of the
            // page's drawable area: a signature line and label on the left, and the web link 150
            // points in from the right edge.
            yPosition = (int)graphics.ClientSize.Height - 16;
            graphics.DrawLine(nodePen, new PointF(50, yPosition), new PointF(250, yPosition));
            yPosition += 3;

            graphics.DrawString(StringService.GetLocalizedString("pdf_signature"), fontSmall, new PdfSolidBrush(black), new PointF(50, yPosition));

            PdfTextWebLink link = new PdfTextWebLink();
            link.Url = "https://www.vendor.example";
            link.Text = StringService.GetLocalizedString("pdf_generated_by") + " " + pdfModel.AppName;
            // The link uses a built-in Times Roman font rather than the embedded font.
            link.Font = new PdfStandardFont(PdfFontFamily.TimesRoman, mediumFontSize);
            link.Brush = PdfBrushes.Black;

            link.DrawTextWebLink(page, new PointF(graphics.ClientSize.Width - 150, yPosition));

            return document;
        }

        /// <summary>
        /// Draws a green ZapfDingbats glyph as a bullet, then the text in white Times Roman 20
        /// points to its right, both in boxes whose left edge is yP and top is yPosition. It
        /// returns the text's layout result, so a caller can read where the text ended.
        /// </summary>
        static PdfLayoutResult DrawHeaderPoints(PdfPage page, string text, float yPosition)
        {
            float yP = 220;

            PdfTextElement dot = new PdfTextElement("l");
            dot.Font = new PdfStandardFont(PdfFontFamily.ZapfDingbats, 10f);
            dot.Brush = new PdfSolidBrush(green);
            dot.StringFormat = new PdfStringFormat();
            dot.StringFormat.WordWrap = PdfWordWrapType.Word;
            dot.StringFormat.LineLimit = true;

            dot.Draw(page, new RectangleF(yP, yPosition, 300, 100));

            PdfTextElement element = new PdfTextElement(text);
            element.Font = new PdfStandardFont(PdfFontFamily.TimesRoman, 11f);
            element.Brush = new PdfSolidBrush(white);
            element.StringFormat = new PdfStringFormat();
            element.StringFormat.WordWrap = PdfWordWrapType.Word;
            element.StringFormat.LineLimit = true;

            return element.Draw(page, new RectangleF(yP + 20, yPosition, 320, 100));
        }

        /// <summary>
        /// Uses the same bullet-and-text pattern as DrawHeaderPoints, with larger fonts, a
        /// different glyph, a left edge of 35 and the text in a 450 by 130 box 25 points further
        /// right.
        /// </summary>
        static PdfLayoutResult DrawBodyContent(PdfPage page, string text, float yPosition)
        {
            float yP = 35;

            PdfTextElement dot = new PdfTextElement("3");
            dot.Font = new PdfStandardFont(PdfFontFamily.ZapfDingbats, 16f);
            dot.Brush = new PdfSolidBrush(green);
            dot.StringFormat = new PdfStringFormat();
            dot.StringFormat.WordWrap = PdfWordWrapType.Word;
            dot.StringFormat.LineLimit = true;

            dot.Draw(page, new RectangleF(yP, yPosition, 320, 100));

            PdfTextElement element = new PdfTextElement(text);
            element.Font = new PdfStandardFont(PdfFontFamily.TimesRoman, 17f);
            element.Brush = new PdfSolidBrush(white);
            element.StringFormat = new PdfStringFormat();
            element.StringFormat.WordWrap = PdfWordWrapType.Word;
            element.StringFormat.LineLimit = true;

            return element.Draw(page, new RectangleF(yP + 25, yPosition, 450, 130));
        }

        /// <summary>
        /// Asks FileManager.RegenerateFileAsync for the named PDF in the report folder; returns
        /// null when FileManager provides no folder.
        /// </summary>
        static async Task<IFile> GetPdfFileAsync(string fileName)
        {
            IFolder dataFolder = await FileManager.GetSmartRockReportFolderAsync();
            if (dataFolder != null)
            {
                return await FileManager.RegenerateFileAsync(dataFolder, $"{fileName.ReplaceSpecialCharacters()}.pdf");
            }
            return null;
        }
    }
}
