using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Core.Utility.Extentions
{
    public static class StringValueExtentions
    {
        /// <summary>
        /// MD5 digest of the text through Encryptor (32 lowercase hex characters with the host's
        /// EncryptionDelegator); null when no hash function is set.
        /// </summary>
        public static string MD5(this string value)
        {
            return Encryptor.MD5Encrypt(value);
        }

        /// <summary>
        /// Numbers of a comma-separated list, e.g. "21.5, 22.0" gives { 21.5, 22.0 }. Entries are
        /// read with the invariant culture; null or empty text gives an empty list.
        /// </summary>
        public static List<float> ToFloatList(this string value)
        {
            return value.ToStringList()
                .Select(item => float.Parse(item, NumberStyles.Float, CultureInfo.InvariantCulture))
                .ToList();
        }
    }
}
