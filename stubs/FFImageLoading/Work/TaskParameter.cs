// Stand-in for the FFImageLoading package: one image load request and its encoded results.
using System;
using System.IO;
using System.Threading.Tasks;
using SkiaSharp;

namespace FFImageLoading.Work
{
    public class TaskParameter
    {
        readonly ImageService service;

        internal TaskParameter(ImageService service, string path)
        {
            this.service = service;
            Path = path;
        }

        public string Path { get; }

        /// <summary>Loads the image and returns it encoded as JPEG.</summary>
        public async Task<Stream> AsJPGStreamAsync(int quality = 90)
        {
            var bytes = await service.GetBytesAsync(Path).ConfigureAwait(false);
            // The fetched image is re-encoded at full size: this stub has no downsampling or
            // transformation step before the JPEG encoding, unlike FFImageLoading, whose requests
            // can downsample and transform.
            using (var bitmap = SKBitmap.Decode(bytes))
            {
                if (bitmap == null)
                    throw new InvalidDataException("Not an image: " + Path);
                using (var image = SKImage.FromBitmap(bitmap))
                using (var data = image.Encode(SKEncodedImageFormat.Jpeg, quality))
                {
                    var stream = new MemoryStream();
                    data.SaveTo(stream);
                    stream.Position = 0;
                    return stream;
                }
            }
        }
    }
}
