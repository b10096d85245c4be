namespace SharedCode.UI.Scene.SelectSensorType
{
    // MARK: - Data Store
    /// <summary>
    /// The scene takes no input: the chosen type goes straight to the app settings.
    /// </summary>
    public interface SelectSensorTypeDataStore
    {
    }
}
