// Stand-in for the Xamarin.Forms.Maps package, Android part: Xamarin.FormsMaps.Init. On a device,
// Init starts the Google Maps SDK, registers the map renderer and sets the Geocoder to the
// platform's geocoder; the headless host shows a Map as the plain Forms view it is, and its
// geocoder answers from its input: a position's address is its coordinates.
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Xamarin.Forms.Maps;

namespace Xamarin
{
    public static class FormsMaps
    {
        public static void Init(Activity activity, Bundle bundle)
        {
            Geocoder.GetAddressesForPositionFuncAsync = position => Task.FromResult<IEnumerable<string>>(new[] { position.ToString() });
        }
    }
}
