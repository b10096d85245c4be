// Stand-in for the ImageCircle.Forms.Plugin package, Android part: ImageCircleRenderer.Init. On a
// device, Init keeps the renderer assembly from being linked away; the headless host shows a
// CircleImage as the plain Forms view it is, so there is nothing to set up.
namespace ImageCircle.Forms.Plugin.Droid
{
    public static class ImageCircleRenderer
    {
        public static void Init()
        {
        }
    }
}
