/*
 * Exposes the password change data store so it can be read or replaced.
 */
namespace SharedCode.UI.Scene.ChangePassword
{
    public interface ChangePasswordDataPassing
    {
        ChangePasswordDataStore DataStore { get; set; }
    }
}
