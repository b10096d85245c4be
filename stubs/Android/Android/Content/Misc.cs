// Stand-in for Mono.Android's ContentResolver, dialog button types and Android.Net.Uri.
using System;

namespace Android.Content
{
    public class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Instance = new ContentResolver();
    }

    public enum DialogButtonType
    {
        Positive = -1,
        Negative = -2,
        Neutral = -3,
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(DialogButtonType which)
        {
            Which = which;
        }

        public DialogButtonType Which { get; }
    }
}

namespace Android.Net
{
    // A URI as Android parses it: scheme ":" ["//" authority] path ["?" query] ["#" fragment].
    public abstract class Uri : Java.Lang.Object
    {
        public static Uri Parse(string uriString) => new StringUri(uriString ?? throw new ArgumentNullException(nameof(uriString)));

        public abstract string Scheme { get; }
        public abstract string EncodedAuthority { get; }
        public abstract string Authority { get; }
        public abstract string Host { get; }
        public abstract string Path { get; }
        public abstract string Query { get; }

        sealed class StringUri : Uri
        {
            readonly string text;

            public StringUri(string text)
            {
                this.text = text;
                var rest = text;
                var hash = rest.IndexOf('#');
                if (hash >= 0) rest = rest.Substring(0, hash);
                var colon = rest.IndexOf(':');
                var slash = rest.IndexOf('/');
                // Android's StringUri takes everything before the first colon as the scheme, while
                // here a colon counts only if it is not first and comes before any slash.
                if (colon > 0 && (slash < 0 || colon < slash))
                {
                    scheme = rest.Substring(0, colon);
                    rest = rest.Substring(colon + 1);
                }
                var question = rest.IndexOf('?');
                if (question >= 0)
                {
                    query = rest.Substring(question + 1);
                    rest = rest.Substring(0, question);
                }
                if (rest.StartsWith("//", StringComparison.Ordinal))
                {
                    rest = rest.Substring(2);
                    var end = rest.IndexOf('/');
                    authority = end < 0 ? rest : rest.Substring(0, end);
                    rest = end < 0 ? "" : rest.Substring(end);
                }
                // Opaque URIs such as mailto:x get the path x here, while Android returns null
                // when the scheme colon is not followed by a slash.
                path = rest;
            }

            readonly string scheme, authority, path, query;

            public override string Scheme => scheme;
            public override string EncodedAuthority => authority;
            public override string Authority => authority == null ? null : System.Uri.UnescapeDataString(authority);
            public override string Host
            {
                get
                {
                    if (authority == null) return null;
                    var host = authority.Substring(authority.IndexOf('@') + 1);
                    var port = host.LastIndexOf(':');
                    return port >= 0 && !host.EndsWith("]", StringComparison.Ordinal) ? host.Substring(0, port) : host;
                }
            }
            public override string Path => System.Uri.UnescapeDataString(path);
            public override string Query => query == null ? null : System.Uri.UnescapeDataString(query);

            public override string ToString() => text;
        }
    }
}
