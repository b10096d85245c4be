/*
 * Holds three string values, Data, X and Y, as a value type.
 */
namespace SharedCode.UI.Scene.ViewSensorData
{
    public struct DisplayedWeb
    {
        public string Data { get; set; }
        public string X { get; set; }
        public string Y { get; set; }
    }
}
