namespace SharedCode.UI.Scene.Settings
{
    /// <summary>
    /// Where the settings page was opened from.
    /// </summary>
    public interface SettingsPageDataStore
    {
        string NavigatedFrom { get; set; }
    }
}
