namespace Core.UI.ViewModels
{
    /// <summary>
    /// Navigation keys (see ConfigureNavigationPages) used by the view models.
    /// </summary>
    public static class Pages
    {
        public const string ViewSensorData = "ViewSensorData";
        public const string NewSensorScene = "NewSensorScene";
    }
}
