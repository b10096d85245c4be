// Stand-in for Mono.Android's Android.Graphics.Color (a packed ARGB value).
using System;
using System.Globalization;

namespace Android.Graphics
{
    public struct Color
    {
        readonly int argb;

        public Color(int argb)
        {
            this.argb = argb;
        }

        public Color(int r, int g, int b, int a)
        {
            argb = (a & 0xff) << 24 | (r & 0xff) << 16 | (g & 0xff) << 8 | (b & 0xff);
        }

        public byte A => (byte)(argb >> 24);
        public byte R => (byte)(argb >> 16);
        public byte G => (byte)(argb >> 8);
        public byte B => (byte)argb;

        public static Color Green => new Color(unchecked((int)0xff00ff00));
        public static Color Transparent => new Color(0);
        public static Color White => new Color(unchecked((int)0xffffffff));

        public int ToArgb() => argb;

        public static implicit operator int(Color color) => color.argb;

        // "#RRGGBB" or "#AARRGGBB", or one of Android's colour names.
        public static Color ParseColor(string colorString)
        {
            if (colorString != null && colorString.StartsWith("#", StringComparison.Ordinal)
                && (colorString.Length == 7 || colorString.Length == 9)
                && uint.TryParse(colorString.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var value))
            {
                if (colorString.Length == 7) value |= 0xff000000;
                return new Color(unchecked((int)value));
            }
            // Only these names resolve here. Android also knows names such as yellow, cyan,
            // lightgray and navy, which throw below.
            switch (colorString?.ToLowerInvariant())
            {
                case "black": return new Color(unchecked((int)0xff000000));
                case "white": return White;
                case "red": return new Color(unchecked((int)0xffff0000));
                case "green": return Green;
                case "blue": return new Color(unchecked((int)0xff0000ff));
                case "gray": case "grey": return new Color(unchecked((int)0xff888888));
                case "transparent": return Transparent;
            }
            throw new Java.Lang.IllegalArgumentException("Unknown color");
        }

        internal SkiaSharp.SKColor ToSK() => new SkiaSharp.SKColor(unchecked((uint)argb));

        public override string ToString() => "#" + argb.ToString("x8", CultureInfo.InvariantCulture);
    }
}
