namespace SharedCode.UI.Scene.ListSensors
{
    /// <summary>
    /// Platform service (through DependencyService) that colours the phone's status bar, so it
    /// matches the sensor list's bar, for example the selection-mode colour.
    /// </summary>
    public interface IStatusBar
    {
        /// <summary>
        /// Takes the colour as a hex code such as "#1F5631".
        /// </summary>
        void SetStatusBarColor(string colorCode);
    }
}
