// Stand-in for the Xamarin.Forms.Maps package, Android part: Xamarin.FormsMaps.Init. On a device,
// Init starts the Google Maps SDK and registers the map renderer; the headless host shows a Map as
// the plain Forms view it is, so there is nothing to start.
using Android.App;
using Android.OS;

namespace Xamarin
{
    public static class FormsMaps
    {
        public static void Init(Activity activity, Bundle bundle)
        {
        }
    }
}
