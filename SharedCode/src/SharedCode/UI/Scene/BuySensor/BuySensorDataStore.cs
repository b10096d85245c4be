namespace SharedCode.UI.Scene.BuySensor
{
    /// <summary>
    /// The order page needs no input; the store only lets the side menu hand over the interactor.
    /// </summary>
    public interface BuySensorDataStore
    {
    }
}
