// Stand-in for Mono.Android / AndroidX namespaces that the app imports without using a type from
// them: one real type each, so that the using directives compile.
namespace Android.Media
{
    public class MediaScannerConnection : Java.Lang.Object
    {
    }
}

namespace Android.Net.Wifi
{
    public class WifiManager : Java.Lang.Object
    {
    }
}

namespace Android.Speech.Tts
{
    public class TextToSpeech : Java.Lang.Object
    {
    }
}

namespace Android.Text.Style
{
    public class ForegroundColorSpan : Java.Lang.Object
    {
    }
}

namespace Android.Views.Accessibility
{
    public class AccessibilityManager : Java.Lang.Object
    {
    }
}
