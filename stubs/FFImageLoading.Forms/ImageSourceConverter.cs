// Stand-in for the FFImageLoading.Forms package: turns a string into an image source: a URI for
// http(s) addresses, else a file (bundled image) name.
using System;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class ImageSourceConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;
            if (Uri.TryCreate(value, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                return new UriImageSource { Uri = uri };
            return new FileImageSource { File = value };
        }
    }
}
