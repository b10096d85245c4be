// Stand-in for the Plugin.CurrentActivity package: CrossCurrentActivity.Current. The one member the
// app uses, Activity, has an Android type, so the Android stand-in adds it to ICurrentActivity and
// CurrentActivityImplementation in a partial file of this project.
namespace Plugin.CurrentActivity
{
    public partial interface ICurrentActivity
    {
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();
    }

    partial class CurrentActivityImplementation : ICurrentActivity
    {
    }
}
