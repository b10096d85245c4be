// Stand-in for the Plugin.Permissions package, Android part: PermissionsImplementation.Current and
// the activity's permission results. The plugin waits for these results to finish a request; here
// a request is answered at once from the host's permission answers (CrossPermissions), so no
// request is ever waiting and a result has nothing to finish.
using Android.Content.PM;

namespace Plugin.Permissions
{
    public class PermissionsImplementation
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}
