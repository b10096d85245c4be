// Stand-in for Mono.Android's Android.Provider.Settings and Android.Locations.LocationManager. The
// headless device's secure settings start with location on in high-accuracy mode (GPS and network).
using System.Collections.Generic;
using Android.Content;

namespace Android.Provider
{
    public sealed class Settings : Java.Lang.Object
    {
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";

        public sealed class Secure : Java.Lang.Object
        {
            public const string LocationMode = "location_mode";
            public const string LocationProvidersAllowed = "location_providers_allowed";

            static readonly Dictionary<string, string> values = new Dictionary<string, string>
            {
                [LocationMode] = "3",
            };

            /// <summary>
            /// The resolver is ignored and the values come from a static map that this stub never
            /// writes, so the mode stays "3". Android reads per-device settings through the
            /// resolver instead.
            /// </summary>
            public static string GetString(ContentResolver resolver, string name)
            {
                lock (values)
                {
                    // The old provider list is derived from the mode, as Android does.
                    if (name == LocationProvidersAllowed)
                    {
                        var mode = values.TryGetValue(LocationMode, out var m) ? m : "0";
                        return mode switch { "3" => "gps,network", "2" => "network", "1" => "gps", _ => "" };
                    }
                    return values.TryGetValue(name, out var value) ? value : null;
                }
            }

            public static int GetInt(ContentResolver cr, string name)
            {
                var text = GetString(cr, name);
                if (text == null || !int.TryParse(text, out var value))
                    throw new SettingNotFoundException(name);
                return value;
            }
        }

        public class SettingNotFoundException : Android.Util.AndroidException
        {
            public SettingNotFoundException(string msg) : base(msg) { }
        }
    }
}

namespace Android.Locations
{
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";

        public bool IsProviderEnabled(string provider)
        {
            // The answer is derived only from the stubbed mode, so with "3" both gps and network
            // report enabled. Android asks the location service instead.
            var mode = Android.Provider.Settings.Secure.GetString(null, Android.Provider.Settings.Secure.LocationMode);
            return provider switch
            {
                GpsProvider => mode == "1" || mode == "3",
                NetworkProvider => mode == "2" || mode == "3",
                _ => false,
            };
        }
    }
}
