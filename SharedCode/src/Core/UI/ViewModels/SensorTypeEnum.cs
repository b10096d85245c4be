namespace Core.UI.ViewModels
{
    /// <summary>
    /// AppProperties.SensorType value of "no sensor type chosen yet".
    /// </summary>
    public static class SensorTypeEnum
    {
        public const int None = (int)Core.Utility.SensorType.Uninitialized;
    }
}
