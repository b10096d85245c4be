/*
 * Carries the single account that the edit users profile scene works on.
 */
using Core.Authentication.Model;

namespace SharedCode.UI.Scene.EditUsersProfile
{
    public interface EditUsersProfileDataStore
    {
        Account Account { get; set; }
    }
}
