using SharedCode.UI.Models;

namespace SharedCode.UI.Scene.SR3Tutorials.Routers
{
    /// <summary>
    /// Router for the tag sensor tutorial. Finishing the tutorial only goes back.
    /// </summary>
    public interface TagSensorTutorialRoutingLogic : IRouter
    {
    }
}
