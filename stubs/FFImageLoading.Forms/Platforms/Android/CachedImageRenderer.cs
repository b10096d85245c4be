// Stand-in for the FFImageLoading.Forms package, Android part: CachedImageRenderer.Init. On a
// device, Init keeps the renderer assembly from being linked away and picks the fast renderer; the
// headless host shows a CachedImage as the plain Forms view it is, so there is nothing to set up.
namespace FFImageLoading.Forms.Platform
{
    public static class CachedImageRenderer
    {
        public static void Init(bool? enableFastRenderer)
        {
        }
    }
}
