namespace SharedCode.UI.Scene.ViewSensorData.ViewModels
{
    /// <summary>
    /// Interface sensor data presenter.
    /// </summary>
    public interface ISensorDataPresenter
    {
    }
}
