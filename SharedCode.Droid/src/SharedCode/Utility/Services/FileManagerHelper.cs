/*
 * Copies a file for the shared interface, passing the overwrite flag straight to File.Copy.
 */
using System.IO;
using Core.Utility.Services;

namespace SharedCode.Utility.Services
{
    public class FileManagerHelper : IFileManagerHelper
    {
        public void Copy(string from, string to, bool overwrite)
        {
            File.Copy(from, to, overwrite);
        }
    }
}
