using Core.UI.Scene.NewProject;
using SharedCode.UI.Models;

namespace SharedCode.UI.Scene.ProjectLocation
{
    /// <summary>
    /// Router for the project location map. The chosen place goes back to the project form.
    /// </summary>
    public interface ProjectLocationRoutingLogic : IRouter
    {
        void RouteBackToNewProjectPage(NewProjectDataStore nextDataStore);
    }
}
