using SharedCode.UI.Models;

namespace SharedCode.UI.Scene.RoleDefinitions
{
    /// <summary>
    /// Router for the role picker. The picked role travels back through the shared data store, so
    /// going back is the only exit.
    /// </summary>
    public interface RoleDefinitionsRoutingLogic : IRouter
    {
    }
}
