using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Core.Utility.CSS
{
    /// <summary>
    /// Reads a plain style sheet into rules in sheet order: each entry is a selector with its
    /// property/value pairs, e.g. ".theme-color { color: #FFFFFF; }" gives
    /// (".theme-color", [("color", "#FFFFFF")]). A rule with several comma-separated selectors
    /// gives one entry per selector. Comments are dropped; nothing is validated.
    /// </summary>
    public class CSSParser : List<KeyValuePair<string, List<KeyValuePair<string, string>>>>
    {
        public CSSParser(string css)
        {
            if (string.IsNullOrWhiteSpace(css))
            {
                return;
            }

            css = Regex.Replace(css, @"/\*.*?\*/", string.Empty, RegexOptions.Singleline);

            foreach (var block in css.Split('}'))
            {
                var openIndex = block.IndexOf('{');
                if (openIndex < 0)
                {
                    continue;
                }

                var selectors = block.Substring(0, openIndex);
                var declarations = block.Substring(openIndex + 1);

                var properties = new List<KeyValuePair<string, string>>();
                foreach (var declaration in declarations.Split(';'))
                {
                    var colonIndex = declaration.IndexOf(':');
                    if (colonIndex <= 0)
                    {
                        continue;
                    }
                    properties.Add(new KeyValuePair<string, string>(
                        declaration.Substring(0, colonIndex).Trim(),
                        declaration.Substring(colonIndex + 1).Trim()));
                }

                foreach (var selector in selectors.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var key = selector.Trim();
                    if (key.Length > 0)
                    {
                        Add(new KeyValuePair<string, List<KeyValuePair<string, string>>>(key, properties));
                    }
                }
            }
        }
    }
}
