/*
 * Hashes text through a delegate supplied from outside; returns null when no delegate is set, or
 * logs the exception and returns null when it throws.
 */
using System;

namespace Core.Utility
{
    public static class Encryptor
    {
        public static Func<string, string> FuncMD5Encrypt;

        public static string MD5Encrypt(string textToHash)
        {
            try
            {
                return FuncMD5Encrypt?.Invoke(textToHash);
            }
            catch (Exception ex)
            {
                Logger.Debug(ex.ToString());
            }

            return null;
        }
    }
}
