// Stand-in for the Plugin.Messaging package: the app imports the namespace Plugin.Messaging but calls
// nothing in it, so the namespace holds one internal marker type only.
namespace Plugin.Messaging
{
    internal static class NamespaceMarker
    {
    }
}
