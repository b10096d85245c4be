// Stand-in for the FFImageLoading.Svg.Forms package: an image whose source is an SVG file; shown
// like any other CachedImage.
using System.Collections.Generic;
using FFImageLoading.Forms;

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : CachedImage
    {
        /// <summary>
        /// Text replacements made in the SVG source before it is drawn (e.g. a fill colour); the
        /// stand-in keeps them with the image.
        /// </summary>
        public Dictionary<string, string> ReplaceStringMap { get; set; } = new Dictionary<string, string>();
    }
}
