// Stand-in for the FFImageLoading.Forms package: CachedImage is a Forms Image (Source, Aspect).
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
    }
}
