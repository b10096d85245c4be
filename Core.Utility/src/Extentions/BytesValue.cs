using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Core.Utility.Extentions
{
    /// <summary>
    /// Conversions of raw bytes as they come from sensors, images and streams.
    /// </summary>
    public static class BytesValue
    {
        /// <summary>
        /// Unsigned integer from bytes with the lowest byte first, e.g. { 0x34, 0x12 } gives 0x1234.
        /// </summary>
        public static int ToIntFromLittleEndian(this IList<byte> bytes)
        {
            int result = 0;
            for (int i = bytes.Count - 1; i >= 0; i--)
            {
                result = (result << 8) | bytes[i];
            }
            return result;
        }

        /// <summary>
        /// Unsigned integer from bytes with the highest byte first, e.g. { 0x12, 0x34 } gives 0x1234.
        /// </summary>
        public static int ToIntFromBigEndian(this IList<byte> bytes)
        {
            int result = 0;
            for (int i = 0; i < bytes.Count; i++)
            {
                result = (result << 8) | bytes[i];
            }
            return result;
        }

        /// <summary>
        /// The bytes read as ASCII text, without trailing zero bytes.
        /// </summary>
        public static string ToCharacters(this byte[] bytes)
        {
            return Encoding.ASCII.GetString(bytes).TrimEnd('\0');
        }

        /// <summary>
        /// Upper-case hex without separators, e.g. { 0x0A, 0xFF } gives "0AFF".
        /// </summary>
        public static string ToHexString(this byte[] bytes)
        {
            if (bytes == null)
            {
                return string.Empty;
            }

            var builder = new StringBuilder(bytes.Length * 2);
            foreach (var b in bytes)
            {
                builder.Append(b.ToString("X2"));
            }
            return builder.ToString();
        }

        /// <summary>
        /// A readable stream over the bytes, positioned at the start.
        /// </summary>
        public static Stream ToImageStream(this byte[] bytes)
        {
            return new MemoryStream(bytes);
        }

        /// <summary>
        /// Everything left in the stream, read from its current position.
        /// </summary>
        public static byte[] ToImageBytes(this Stream stream)
        {
            if (stream is MemoryStream memoryStream && memoryStream.Position == 0)
            {
                return memoryStream.ToArray();
            }

            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                return copy.ToArray();
            }
        }
    }
}
