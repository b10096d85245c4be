using SharedCode.UI.Models;

namespace SharedCode.UI.Scene.ChangePassword
{
    /// <summary>
    /// The password screen only goes back to the profile that opened it.
    /// </summary>
    public interface ChangePasswordRoutingLogic : IRouter
    {
    }
}
