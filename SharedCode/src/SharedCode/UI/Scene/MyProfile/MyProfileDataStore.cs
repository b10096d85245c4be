/*
 * Carries the one account shown by the my profile scene.
 */
namespace SharedCode.UI.Scene.MyProfile
{
    public interface MyProfileDataStore
    {
        Core.Authentication.Model.Account account { get; set; }
    }
}
