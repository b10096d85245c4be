using SharedCode.UI.Models;

namespace Core.UI.Scene.NewThreshold
{
    /// <summary>
    /// The threshold form only goes back to the page that opened it.
    /// </summary>
    public interface NewThresholdRoutingLogic : IRouter
    {
    }
}
