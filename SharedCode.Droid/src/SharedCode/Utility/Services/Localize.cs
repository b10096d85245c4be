using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Core.Utility;
using Core.Utility.Services;
using Java.Util;
using System;
using System.Globalization;

namespace SharedCode.Utility.Services
{
    /// <summary>
    /// Maps the Android locale to a .NET CultureInfo and always returns a culture; unresolvable
    /// locales end as "en".
    /// </summary>
    public class Localize : ILocalize
    {
        public Localize()
        {
        }

        public CultureInfo GetCurrentCultureInfo()
        {
            var androidLanguage = "en";

            // Android gives "en_US", while .NET expects "en-US".
            string net_language = Locale.Default.ToString().Replace("_", "-");

            // Scripted locales such as zh_CN_#Hans become "zh-Hans", dropping the country.
            if (!String.IsNullOrEmpty(Locale.Default.Script))
            {
                net_language = Locale.Default.Language + "-" + Locale.Default.Script; // In Android "Script" is the same as .NET culture suffix: Hans
            }

            // Remaps codes .NET rejects before the culture lookup below.
            androidLanguage = AndroidToDotnetLanguage(net_language);

            CultureInfo ci = null;

            try
            {
                // Tries the full tag first, then the fallback, then "en".
                ci = new CultureInfo(androidLanguage);
            }
            catch (CultureNotFoundException)
            {
                // Android locale not valid .NET culture (eg. "en-ES" : English in Spain)
                // fallback to first characters, in this case "en"
                try
                {
                    var fallback = ToDotnetFallbackLanguage(new PlatformCulture(androidLanguage));
                    ci = new CultureInfo(fallback);
                }
                catch (CultureNotFoundException)
                {
                    // Android language not valid .NET culture, falling back to "en"
                    ci = new CultureInfo("en");
                }
            }

            return ci;
        }

        string AndroidToDotnetLanguage(string androidLanguage)
        {
            Logger.Message("Android Language:" + androidLanguage);

            var netLanguage = androidLanguage;

            // Matches exact full tags only; "ms" with any other region passes through unchanged.
            switch (androidLanguage)
            {
                // Certain languages need to be converted to CultureInfo equivalent
                case "ms-BN":    // "Malaysian (Brunei)" not supported .NET culture
                case "ms-MY":    // "Malaysian (Malaysia)" not supported .NET culture
                case "ms-SG":    // "Malaysian (Singapore)" not supported .NET culture
                    netLanguage = "ms"; // closest supported
                    break;
                case "in-ID":  // "Indonesian (Indonesia)" has different code in  .NET 
                    netLanguage = "id-ID"; // correct code for .NET
                    break;
                case "gsw-CH":  // "Schwiizertüütsch (Swiss German)" not supported .NET culture
                    netLanguage = "de-CH"; // closest supported
                    break;
            }

            Logger.Message(".NET Language/Locale:" + netLanguage);

            return netLanguage;
        }

        string ToDotnetFallbackLanguage(PlatformCulture platCulture)
        {
            Logger.Message(".NET Fallback Language:" + platCulture.LanguageCode);

            var netLanguage = platCulture.LanguageCode; // use the first part of the identifier (two chars, usually);

            // Switches on the language code alone, so a "pt" code becomes "pt-PT" whatever the
            // region.
            switch (platCulture.LanguageCode)
            {
                case "pt":
                    netLanguage = "pt-PT"; // fallback to Portuguese (Portugal)
                    break;
                case "gsw":
                    netLanguage = "de-CH"; // equivalent to German (Switzerland) for this app
                    break;
            }

            Logger.Message(".NET Fallback Language/Locale:" + netLanguage + " (application-specific)");

            return netLanguage;
        }

        public static void Init()
        {
            new Localize();
        }
    }
}
