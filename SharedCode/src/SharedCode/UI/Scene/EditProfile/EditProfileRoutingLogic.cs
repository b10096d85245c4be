using SharedCode.UI.Models;

namespace SharedCode.UI.Scene.EditProfile
{
    /// <summary>
    /// The only exit of profile editing is going back to the screen that opened it.
    /// </summary>
    public interface EditProfileRoutingLogic : IRouter
    {
    }
}
