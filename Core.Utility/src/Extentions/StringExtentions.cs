using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Core.Utility.Extentions
{
    public static class StringExtentions
    {
        /// <summary>
        /// Bytes of a hex string, two digits per byte, e.g. "242A" gives { 0x24, 0x2A }.
        /// Separators ':' and '-' and spaces are ignored.
        /// </summary>
        public static byte[] StringToByteArray(this string hex)
        {
            hex = Regex.Replace(hex ?? string.Empty, @"[\s:\-]", string.Empty);
            var bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber);
            }
            return bytes;
        }

        /// <summary>
        /// The raw form a booster uses for a MAC address: the six bytes in reverse order, as hex
        /// without separators. "AABBCCDDEEFF" (or "AA:BB:CC:DD:EE:FF") gives "FFEEDDCCBBAA".
        /// </summary>
        public static string ConvertToRawMacAddress(this string macAddress)
        {
            var bytes = macAddress.StringToByteArray();
            Array.Reverse(bytes);
            return BytesValue.ToHexString(bytes);
        }

        /// <summary>
        /// Back from the raw booster form to a MAC address: "FFEEDDCCBBAA" gives
        /// "AA:BB:CC:DD:EE:FF".
        /// </summary>
        public static string ReverseConvertToMacAddress(this string rawMacAddress)
        {
            var bytes = rawMacAddress.Trim().StringToByteArray();
            Array.Reverse(bytes);
            return string.Join(":", bytes.Select(b => b.ToString("X2")));
        }

        /// <summary>
        /// The bytes written to a booster for a MAC address given in raw form (see
        /// ConvertToRawMacAddress), in the same order as the text.
        /// </summary>
        public static byte[] GetMacAddressInBytes(this string rawMacAddress)
        {
            return rawMacAddress.StringToByteArray();
        }

        public static Guid ToGuid(this string value)
        {
            return Guid.Parse(value);
        }

        /// <summary>
        /// The first maxLength characters; shorter text and null come back unchanged.
        /// </summary>
        public static string Truncate(this string value, int maxLength)
        {
            if (string.IsNullOrEmpty(value) || value.Length <= maxLength)
            {
                return value;
            }
            return value.Substring(0, maxLength);
        }

        /// <summary>
        /// Splits a joined list, by default on commas, dropping empty entries and surrounding
        /// spaces. Null or empty text gives an empty list.
        /// </summary>
        public static List<string> ToStringList(this string value, string separator = null)
        {
            if (string.IsNullOrEmpty(value))
            {
                return new List<string>();
            }
            return value.Split(new[] { separator ?? "," }, StringSplitOptions.RemoveEmptyEntries)
                .Select(item => item.Trim())
                .Where(item => item.Length > 0)
                .ToList();
        }

        /// <summary>
        /// The opposite of ToStringList: the items joined with commas (or the given separator).
        /// </summary>
        public static string Join(this IEnumerable<string> values, string separator = null)
        {
            return string.Join(separator ?? ",", values);
        }

        /// <summary>
        /// A name safe to use as a file name: characters other than letters, digits, '-', '_' and
        /// '.' become '_'. "Site A/B: 1" gives "Site_A_B__1".
        /// </summary>
        public static string ReplaceSpecialCharacters(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            return Regex.Replace(value, @"[^\w\-\.]", "_");
        }

        public static bool IsValidEmail(this string email)
        {
            if (string.IsNullOrWhiteSpace(email))
            {
                return false;
            }
            return Regex.IsMatch(email.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Bytes of a base64 image, with or without a "data:image/...;base64," prefix. Null, empty
        /// or malformed text gives null.
        /// </summary>
        public static byte[] ToImageBytes(this string base64)
        {
            if (string.IsNullOrWhiteSpace(base64))
            {
                return null;
            }

            var commaIndex = base64.IndexOf(',');
            if (base64.StartsWith("data:", StringComparison.OrdinalIgnoreCase) && commaIndex >= 0)
            {
                base64 = base64.Substring(commaIndex + 1);
            }

            try
            {
                return Convert.FromBase64String(base64.Trim());
            }
            catch (FormatException)
            {
                return null;
            }
        }

        /// <summary>
        /// An image of a base64 text (see ToImageBytes); null when it holds no image.
        /// </summary>
        public static ImageSource ToImageSource(this string base64)
        {
            var bytes = base64.ToImageBytes();
            if (bytes == null)
            {
                return null;
            }
            return ImageSource.FromStream(() => new MemoryStream(bytes));
        }
    }
}
