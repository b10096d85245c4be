using SharedCode.UI.Models;

namespace SharedCode.UI.Scene.SelectProjects
{
    /// <summary>
    /// Router for the project picker. The picked projects travel back in the shared data store,
    /// so going back is the only exit.
    /// </summary>
    public interface SelectProjectsRoutingLogic : IRouter
    {
    }
}
