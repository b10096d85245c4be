using SharedCode.UI.Models;

namespace SharedCode.UI.Scene.ListSCMixes
{
    /// <summary>
    /// The mix picker only returns to the screen that opened it.
    /// </summary>
    public interface ListSCMixesRoutingLogic : IRouter
    {
    }
}
