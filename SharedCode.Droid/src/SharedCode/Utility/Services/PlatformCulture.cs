using System;

namespace SharedCode.Utility.Services
{
    /// <summary>
    /// A platform locale name split into its parts: "pt-BR" (or Android's "pt_BR") gives the
    /// language code "pt".
    /// </summary>
    public class PlatformCulture
    {
        public PlatformCulture(string platformCultureString)
        {
            var name = platformCultureString.Replace("_", "-");
            var dashIndex = name.IndexOf("-", StringComparison.Ordinal);
            LanguageCode = dashIndex > 0 ? name.Substring(0, dashIndex) : name;
        }

        public string LanguageCode { get; private set; }
    }
}
