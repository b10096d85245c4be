// Stand-in for the FFImageLoading.Svg.Forms package: an image whose source is an SVG file; shown
// like any other CachedImage.
using FFImageLoading.Forms;

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : CachedImage
    {
    }
}
