namespace Core.UI.ViewModels
{
    /// <summary>
    /// Codes (Message.Code) of the sensor and hub dialogs of the view models. The numbers follow
    /// the other fixed message codes (up to 55) so they do not collide with them.
    /// </summary>
    public enum DialogMessageType
    {
        SensorNoData = 60,
        SensorActivate = 61,
        SensorReset = 62,
        SmartHubEnabled = 63,
    }
}
