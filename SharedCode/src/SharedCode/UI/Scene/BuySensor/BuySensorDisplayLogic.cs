using SharedCode.UI.Models;

namespace SharedCode.UI.Scene.BuySensor
{
    /// <summary>
    /// Presenter for the order page: the shop address it shows.
    /// </summary>
    public interface BuySensorDisplayLogic : IPresenter
    {
        string WebLink { get; set; }
    }
}
