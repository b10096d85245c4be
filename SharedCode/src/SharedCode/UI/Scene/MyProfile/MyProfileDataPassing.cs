/*
 * Gives access to the my profile scene's data store through one settable property.
 */
namespace SharedCode.UI.Scene.MyProfile
{
    public interface MyProfileDataPassing
    {
        MyProfileDataStore DataStore { get; set; }

    }
}
