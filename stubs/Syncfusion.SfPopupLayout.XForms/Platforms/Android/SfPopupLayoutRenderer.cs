// Stand-in for the Syncfusion SfPopupLayout control, Android part: SfPopupLayoutRenderer.Init. On a
// device, Init registers the popup's renderer; the headless host shows SfPopupLayout as the plain
// Forms view it is, so there is nothing to register.
namespace Syncfusion.XForms.Android.PopupLayout
{
    public static class SfPopupLayoutRenderer
    {
        public static void Init()
        {
        }
    }
}
