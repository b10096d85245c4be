/*
 * Loads an image URL through FFImageLoading as a JPG stream; any failure is logged at debug level
 * and yields null.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using FFImageLoading;

namespace Core.Utility
{
	public static class CacheImageManager
	{
        public static async Task<Stream> GetAndCacheImage(string imageURL)
		{
		    try
			{
                return await ImageService.Instance.LoadUrl(imageURL).AsJPGStreamAsync();
			}
            catch(Exception e)
			{
				Logger.Debug(e);
			}

		    return null;
		}
	}
}
