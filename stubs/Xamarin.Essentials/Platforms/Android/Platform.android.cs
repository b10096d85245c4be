// Stand-in for the Xamarin.Essentials package, Android part: Platform.Init and the activity's
// permission results. Xamarin.Essentials keeps the activity to ask Android for permissions and waits
// for these results; here Permissions answers at once from the host's permission answers
// (PermissionStore), so there is no activity to keep and no request waiting for a result.
using Android.App;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static void Init(Activity activity, Bundle bundle)
        {
        }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
        }
    }
}
