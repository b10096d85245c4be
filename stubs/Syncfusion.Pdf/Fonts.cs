// Stand-in for the Syncfusion.Pdf package: fonts. A TrueType font comes from the stream given. A
// standard PDF font is a TrueType font of this machine (DejaVu, Liberation or FreeFont under the usual
// font folders), since PDFsharp draws only TrueType fonts: Times is the serif font, and the symbol
// font ZapfDingbats the sans-serif font (its codes are drawn as plain letters). All of them reach
// PDFsharp through one font resolver.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using PdfSharp.Drawing;
using PdfSharp.Fonts;

namespace Syncfusion.Pdf.Graphics
{
    public enum PdfFontStyle
    {
        Regular,
        Bold
    }

    public enum PdfFontFamily
    {
        TimesRoman,
        ZapfDingbats
    }

    public abstract class PdfFont
    {
        readonly string face;
        XFont native;

        internal PdfFont(string face, float size, PdfFontStyle style)
        {
            this.face = face;
            Size = size;
            Style = style;
        }

        internal float Size { get; }

        internal PdfFontStyle Style { get; }

        internal XFont Native => native ?? (native = new XFont(face, Size, Style == PdfFontStyle.Bold ? XFontStyleEx.Bold : XFontStyleEx.Regular));
    }

    public class PdfTrueTypeFont : PdfFont
    {
        public PdfTrueTypeFont(Stream fontStream, float size)
            : this(fontStream, size, PdfFontStyle.Regular)
        {
        }

        /// <summary>
        /// The font file is read from the start of the stream, once per stream, so one stream can
        /// serve several fonts. Without a stream (a missing resource), the machine's sans-serif font
        /// (its bold file for a bold font) is used.
        /// </summary>
        public PdfTrueTypeFont(Stream fontStream, float size, PdfFontStyle style)
            : base(fontStream != null ? FontFaces.FromStream(fontStream)
                : style == PdfFontStyle.Bold ? FontFaces.Installed(FontFaces.SansBoldFiles, true)
                : FontFaces.Installed(FontFaces.SansFiles), size, style)
        {
        }
    }

    public class PdfStandardFont : PdfFont
    {
        public PdfStandardFont(PdfFontFamily fontFamily, float size)
            : base(FontFaces.Installed(fontFamily == PdfFontFamily.TimesRoman ? FontFaces.SerifFiles : FontFaces.SansFiles), size, PdfFontStyle.Regular)
        {
        }
    }

    /// <summary>
    /// The font faces known to PDFsharp, by name: each name stands for the bytes of one font file.
    /// Bold is simulated, unless the face is a bold font already.
    /// </summary>
    static class FontFaces
    {
        internal static readonly string[] SerifFiles = { "DejaVuSerif.ttf", "LiberationSerif-Regular.ttf", "FreeSerif.ttf" };
        internal static readonly string[] SansFiles = { "DejaVuSans.ttf", "LiberationSans-Regular.ttf", "FreeSans.ttf" };
        internal static readonly string[] SansBoldFiles = { "DejaVuSans-Bold.ttf", "LiberationSans-Bold.ttf", "FreeSansBold.ttf" };

        static readonly Dictionary<string, byte[]> Faces = new Dictionary<string, byte[]>();
        static readonly HashSet<string> BoldFaces = new HashSet<string>();
        static readonly Dictionary<string, string> InstalledFaces = new Dictionary<string, string>();
        static readonly ConditionalWeakTable<Stream, string> StreamFaces = new ConditionalWeakTable<Stream, string>();

        static FontFaces()
        {
            GlobalFontSettings.FontResolver = new Resolver();
        }

        static string Add(byte[] data, bool isBold)
        {
            var face = "font-" + Convert.ToHexString(SHA256.HashData(data)).Substring(0, 16);
            lock (Faces)
            {
                Faces[face] = data;
                if (isBold)
                {
                    BoldFaces.Add(face);
                }
            }

            return face;
        }

        internal static string FromStream(Stream stream)
        {
            lock (StreamFaces)
            {
                if (StreamFaces.TryGetValue(stream, out var known))
                {
                    return known;
                }

                if (stream.CanSeek)
                {
                    stream.Position = 0;
                }

                var copy = new MemoryStream();
                stream.CopyTo(copy);
                var face = Add(copy.ToArray(), false);
                StreamFaces.Add(stream, face);
                return face;
            }
        }

        /// <summary>
        /// The first of the named files found under the font folders, else any TrueType font there.
        /// isBold tells that the named files are bold fonts.
        /// </summary>
        internal static string Installed(string[] fileNames, bool isBold = false)
        {
            var key = string.Join("|", fileNames);
            lock (InstalledFaces)
            {
                if (!InstalledFaces.TryGetValue(key, out var face))
                {
                    var home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                    var files = new[] { "/usr/share/fonts", "/usr/local/share/fonts", Path.Combine(home, ".local/share/fonts"), Path.Combine(home, ".fonts") }
                        .Where(Directory.Exists)
                        .SelectMany(f => Directory.EnumerateFiles(f, "*.ttf", SearchOption.AllDirectories))
                        .OrderBy(f => f, StringComparer.Ordinal)
                        .ToList();
                    var named = fileNames.Select(n => files.FirstOrDefault(f => Path.GetFileName(f) == n)).FirstOrDefault(f => f != null);
                    var file = named ?? files.FirstOrDefault();
                    if (file == null)
                    {
                        throw new InvalidOperationException("No TrueType font found under the font folders; install one (e.g. the fonts-dejavu-core package).");
                    }

                    face = Add(File.ReadAllBytes(file), isBold && named != null);
                    InstalledFaces[key] = face;
                }

                return face;
            }
        }

        class Resolver : IFontResolver
        {
            public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
            {
                lock (Faces)
                {
                    if (!Faces.ContainsKey(familyName))
                    {
                        return null;
                    }

                    var simulateBold = bold && !BoldFaces.Contains(familyName);
                    return new FontResolverInfo(familyName, simulateBold ? XStyleSimulations.BoldSimulation : XStyleSimulations.None);
                }
            }

            public byte[] GetFont(string faceName)
            {
                lock (Faces)
                {
                    return Faces[faceName];
                }
            }
        }
    }
}
