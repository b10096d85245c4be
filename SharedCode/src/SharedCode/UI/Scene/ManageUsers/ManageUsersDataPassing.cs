/*
 * Gives access to the manage users scene's data store through one settable property.
 */
namespace SharedCode.UI.Scene.ManageUsers
{
    public interface ManageUsersDataPassing
    {
        ManageUsersDataStore DataStore { get; set; }
    }
}
