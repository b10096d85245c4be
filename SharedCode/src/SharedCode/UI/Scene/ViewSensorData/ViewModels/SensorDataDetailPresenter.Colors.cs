using Xamarin.Forms;

namespace SharedCode.UI.Scene.ViewSensorData.ViewModels
{
    /// <summary>
    /// Backing fields of the colour properties of the detail card. Colours start at
    /// Color.Default until the interactor sets them, except those the constructor sets.
    /// </summary>
    public partial class SensorDataDetailPresenter
    {
        private Color _colorTemperatureText;
        private Color _colorHumidityText;
        private Color _colorMinimumTemperatureText;
        private Color _colorMaximumTemperatureText;
        private Color _labelThresholdMaxColor;
        private Color _labelThresholdMinColor;
        private Color _labelTempMinReachedColor;
        private Color _labelTempMaxReachedColor;
        private Color _colorStrength;
        private Color _thresholdMinColor;
        private Color _thresholdMaxColor;
    }
}
