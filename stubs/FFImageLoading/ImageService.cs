// Stand-in for the FFImageLoading package: the image service. Images are fetched once per URL
// (http(s) or a local file path) and kept in memory for later loads.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using FFImageLoading.Work;

namespace FFImageLoading
{
    public interface IImageService
    {
        void Initialize();
        TaskParameter LoadUrl(string url);
    }

    public class ImageService : IImageService
    {
        static readonly Lazy<ImageService> instance = new Lazy<ImageService>(() => new ImageService());

        public static IImageService Instance => instance.Value;

        readonly ConcurrentDictionary<string, byte[]> cache = new ConcurrentDictionary<string, byte[]>();
        HttpClient client;

        public void Initialize()
        {
            client = client ?? new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        }

        public TaskParameter LoadUrl(string url) => new TaskParameter(this, url);

        /// <summary>The image's bytes as fetched, from the memory cache after the first load.</summary>
        internal async Task<byte[]> GetBytesAsync(string url)
        {
            if (string.IsNullOrEmpty(url))
                throw new ArgumentNullException(nameof(url));
            if (cache.TryGetValue(url, out var cached))
                return cached;
            byte[] bytes;
            if (Uri.TryCreate(url, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                Initialize();
                bytes = await client.GetByteArrayAsync(uri).ConfigureAwait(false);
            }
            else
            {
                bytes = File.ReadAllBytes(uri != null && uri.IsFile ? uri.LocalPath : url);
            }
            cache[url] = bytes;
            return bytes;
        }
    }
}
