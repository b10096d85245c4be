namespace Core.Utility.Services
{
    /// <summary>
    /// File operations done by the platform, outside the app's own storage API.
    /// </summary>
    public interface IFileManagerHelper
    {
        void Copy(string from, string to, bool overwrite);
    }
}
