using Xamarin.Forms;

namespace SharedCode.UI.Scene.ViewSensorData.ViewModels
{
    /// <summary>
    /// Backing fields of the colour properties of a graph. Colours start at Color.Default until
    /// the interactor sets them, except those the constructor sets.
    /// </summary>
    public partial class SensorDataGraphPresenter
    {
        private Color _yAxisTitleColor;
        private Color _verticalStripLineColor;
        private Color _verticalStripLineColorAnother;
        private Color _mainSeriesColor;
        private Color _secondaryYAxisColor;
        private Color _secondarySeriesColor;
        private Color _thresholdColor;
        private Color _lineBackgroundColor;
    }
}
