/*
 * Gives access to the login scene's data store through one settable property.
 */
namespace SharedCode.UI.Scene.LoginAccount
{
    public interface LoginAccountDataPassing
    {
        LoginAccountDataStore DataStore { get; set; }

    }
}
