/*
 * Chart kinds for the sensor data pages, and offline or online connection type.
 */
namespace Core.UI.ViewModels.SensorDataPageViewModels
{
    public enum ChartType { Temperature, Maturity, Strength, Humidity, TemperatureHumidity }
    public enum SensorConnectionType { OffLine, Online }
}
