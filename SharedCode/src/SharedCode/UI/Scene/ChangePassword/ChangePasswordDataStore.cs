/*
 * Holds the Account that the password change screen works on.
 */
using Core.Authentication.Model;

namespace SharedCode.UI.Scene.ChangePassword
{
    public interface ChangePasswordDataStore
    {
        Account account { get; set; }
    }
}
