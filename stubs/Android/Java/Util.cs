// Stand-in for Mono.Android's Java.Util.UUID and Java.Util.Locale (on System.Guid and CultureInfo).
using System;
using System.Globalization;

namespace Java.Util
{
    public sealed class UUID : Java.Lang.Object
    {
        readonly Guid value;

        UUID(Guid value) { this.value = value; }

        public static UUID FromString(string name)
        {
            // Stricter than Java: only the full 8-4-4-4-12 form parses, while Java also accepts
            // shorter hex groups, and null gives IllegalArgumentException here but
            // NullPointerException in Java.
            if (name == null || !Guid.TryParseExact(name, "D", out var guid))
                throw new Java.Lang.IllegalArgumentException("Invalid UUID string: " + name);
            return new UUID(guid);
        }

        // Java prints the canonical lower-case 8-4-4-4-12 form, as Guid's "D" format does.
        public override string ToString() => value.ToString("D");

        public override bool Equals(object obj) => obj is UUID other && other.value == value;

        public override int GetHashCode() => value.GetHashCode();
    }

    public sealed class Locale : Java.Lang.Object
    {
        Locale(string language, string country, string script)
        {
            Language = language;
            Country = country;
            Script = script;
        }

        // The host's locale is the process culture (the LANG of the machine).
        public static Locale Default
        {
            get
            {
                var culture = CultureInfo.CurrentUICulture;
                if (string.IsNullOrEmpty(culture.Name))
                    return new Locale("en", "", "");
                var parts = culture.Name.Split('-');
                var script = "";
                var country = "";
                for (var i = 1; i < parts.Length; i++)
                {
                    if (parts[i].Length == 4) script = parts[i];
                    else if (parts[i].Length == 2 || parts[i].Length == 3) country = parts[i].ToUpperInvariant();
                }
                return new Locale(parts[0].ToLowerInvariant(), country, script);
            }
        }

        public string Language { get; }

        public string Country { get; }

        public string Script { get; }

        // Java's form: "en_US", "zh_CN_#Hans", "en".
        public override string ToString()
        {
            var text = Language;
            if (Country.Length > 0 || Script.Length > 0) text += "_" + Country;
            if (Script.Length > 0) text += "_#" + Script;
            return text;
        }
    }
}
