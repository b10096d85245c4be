// Stand-in for Xamarin.GooglePlayServices.Vision's barcode detector (Android.Gms.Vision.Barcodes),
// decoding with ZXing.Net.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using ZXing;

namespace Android.Gms.Vision.Barcodes
{
    [Flags]
    public enum BarcodeFormat
    {
        AllFormats = 0,
        Code128 = 1,
        Code39 = 2,
        Code93 = 4,
        Codabar = 8,
        DataMatrix = 16,
        Ean13 = 32,
        Ean8 = 64,
        Itf = 128,
        QrCode = 256,
        UpcA = 512,
        UpcE = 1024,
        Pdf417 = 2048,
        AztecCode = 4096,
    }

    public class Barcode : Java.Lang.Object
    {
        /// <summary>
        /// DisplayValue is simply the raw text here. Google Play Services can give a
        /// reader-friendly display value that differs from RawValue, and also fills corner points
        /// and value details.
        /// </summary>
        internal Barcode(BarcodeFormat format, string value)
        {
            Format = format;
            RawValue = value;
            DisplayValue = value;
        }

        public BarcodeFormat Format { get; }

        public string RawValue { get; }

        public string DisplayValue { get; }
    }

    public class BarcodeDetector : Detector
    {
        static readonly Dictionary<BarcodeFormat, ZXing.BarcodeFormat> formats = new Dictionary<BarcodeFormat, ZXing.BarcodeFormat>
        {
            [BarcodeFormat.Code128] = ZXing.BarcodeFormat.CODE_128,
            [BarcodeFormat.Code39] = ZXing.BarcodeFormat.CODE_39,
            [BarcodeFormat.Code93] = ZXing.BarcodeFormat.CODE_93,
            [BarcodeFormat.Codabar] = ZXing.BarcodeFormat.CODABAR,
            [BarcodeFormat.DataMatrix] = ZXing.BarcodeFormat.DATA_MATRIX,
            [BarcodeFormat.Ean13] = ZXing.BarcodeFormat.EAN_13,
            [BarcodeFormat.Ean8] = ZXing.BarcodeFormat.EAN_8,
            [BarcodeFormat.Itf] = ZXing.BarcodeFormat.ITF,
            [BarcodeFormat.QrCode] = ZXing.BarcodeFormat.QR_CODE,
            [BarcodeFormat.UpcA] = ZXing.BarcodeFormat.UPC_A,
            [BarcodeFormat.UpcE] = ZXing.BarcodeFormat.UPC_E,
            [BarcodeFormat.Pdf417] = ZXing.BarcodeFormat.PDF_417,
            [BarcodeFormat.AztecCode] = ZXing.BarcodeFormat.AZTEC,
        };

        readonly BarcodeReaderGeneric reader = new BarcodeReaderGeneric { AutoRotate = true };

        BarcodeDetector(BarcodeFormat wanted)
        {
            var possible = new List<ZXing.BarcodeFormat>();
            foreach (var pair in formats)
                if (wanted == BarcodeFormat.AllFormats || wanted.HasFlag(pair.Key)) possible.Add(pair.Value);
            reader.Options.PossibleFormats = possible;
            reader.Options.TryHarder = true;
        }

        // Every barcode found in the frame's image, keyed 0, 1, 2...
        public override SparseArray Detect(Frame frame)
        {
            var bitmap = frame.Bitmap;
            var argb = new int[bitmap.Width * bitmap.Height];
            bitmap.GetPixels(argb, 0, bitmap.Width, 0, 0, bitmap.Width, bitmap.Height);
            var bgra = new byte[argb.Length * 4];
            for (var i = 0; i < argb.Length; i++)
            {
                bgra[i * 4] = (byte)argb[i];
                bgra[i * 4 + 1] = (byte)(argb[i] >> 8);
                bgra[i * 4 + 2] = (byte)(argb[i] >> 16);
                bgra[i * 4 + 3] = (byte)(argb[i] >> 24);
            }
            Result[] results;
            lock (reader)
                results = reader.DecodeMultiple(new RGBLuminanceSource(bgra, bitmap.Width, bitmap.Height, RGBLuminanceSource.BitmapFormat.BGRA32));
            var found = new SparseArray();
            if (results == null) return found;
            for (var i = 0; i < results.Length; i++)
                found.Put(i, new Barcode(FormatOf(results[i].BarcodeFormat), results[i].Text));
            return found;
        }

        static BarcodeFormat FormatOf(ZXing.BarcodeFormat format)
        {
            foreach (var pair in formats)
                if (pair.Value == format) return pair.Key;
            return BarcodeFormat.AllFormats;
        }

        public class Builder : Java.Lang.Object
        {
            BarcodeFormat wanted = BarcodeFormat.AllFormats;

            public Builder(Context context) { }

            public Builder SetBarcodeFormats(BarcodeFormat format)
            {
                wanted = format;
                return this;
            }

            public BarcodeDetector Build() => new BarcodeDetector(wanted);
        }
    }
}
