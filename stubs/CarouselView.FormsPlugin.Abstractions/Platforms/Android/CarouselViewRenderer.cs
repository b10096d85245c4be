// Stand-in for the CarouselView.FormsPlugin package, Android part: CarouselViewRenderer.Init. On a
// device, Init keeps the renderer assembly from being linked away; the headless host shows a
// CarouselViewControl as the plain Forms view it is, so there is nothing to set up.
namespace CarouselView.FormsPlugin.Android
{
    public static class CarouselViewRenderer
    {
        public static void Init()
        {
        }
    }
}
