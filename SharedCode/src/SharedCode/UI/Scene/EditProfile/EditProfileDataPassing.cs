/*
 * Gives access to the edit profile scene's data store through one settable property.
 */
namespace SharedCode.UI.Scene.EditProfile
{
    public interface EditProfileDataPassing
    {
        EditProfileDataStore DataStore { get; set; }

    }
}
