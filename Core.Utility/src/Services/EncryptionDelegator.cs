/*
 * Hashes a string with MD5 over its UTF-8 bytes and returns the 16-byte digest as 32 lowercase hex
 * characters, two per byte through the "x2" format.
 */
using System.Security.Cryptography;
using System.Text;

namespace Core.Utility.Services
{
    public class EncryptionDelegator
    {
        public string MD5Encrypt(string textToHash)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] bytes = md5.ComputeHash(Encoding.UTF8.GetBytes(textToHash));

                StringBuilder strBuilder = new StringBuilder();

                for (int i = 0; i < bytes.Length; i++)
                {
                    strBuilder.Append(bytes[i].ToString("x2"));
                }

                return strBuilder.ToString();
            }
        }
    }
}
