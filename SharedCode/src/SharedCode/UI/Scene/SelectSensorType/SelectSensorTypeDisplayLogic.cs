namespace SharedCode.UI.Scene.SelectSensorType
{
    // MARK: - Presenter's Interface
    /// <summary>
    /// The sensor type page shows only its title; the common presenter members cover it.
    /// </summary>
    public interface SelectSensorTypeDisplayLogic : SharedCode.UI.Models.IPresenter
    {
    }
}
