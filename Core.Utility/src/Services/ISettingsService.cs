namespace Core.Utility.Services
{
    /// <summary>
    /// Opens system settings screens of the phone.
    /// </summary>
    public interface ISettingsService
    {
        void OpenLocationSettings();
    }
}
