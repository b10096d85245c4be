// Stand-in for the Plugin.CurrentActivity package, Android part: ICurrentActivity.Activity, the
// activity on top. The plugin follows the activity lifecycle; here the host's back stack
// (ActivityThread.CurrentActivity) says which activity is on top, and the activity the app sets is
// the answer while the host has none.
using Android.App;

namespace Plugin.CurrentActivity
{
    public partial interface ICurrentActivity
    {
        Activity Activity { get; set; }
    }

    partial class CurrentActivityImplementation
    {
        Activity activity;

        public Activity Activity
        {
            get => ActivityThread.CurrentActivity ?? activity;
            set => activity = value;
        }
    }
}
