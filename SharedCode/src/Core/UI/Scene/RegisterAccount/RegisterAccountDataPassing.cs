/*
 * Exposes the registration data store so it can be read or replaced.
 */
namespace Core.UI.Scene.RegisterAccount
{
    public interface RegisterAccountDataPassing
    {
        RegisterAccountDataStore DataStore { get; set; }
    }
}
