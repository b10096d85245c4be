/*
 * Gives access to the invite user scene's data store through one settable property.
 */
namespace SharedCode.UI.Scene.InviteUser
{
    public interface InviteUserDataPassing
    {
        InviteUserDataStore DataStore { get; set; }

    }
}
