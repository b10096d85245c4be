/*
 * Holds the single email string, VerifyEmail, passed to registration.
 */
namespace Core.UI.Scene.RegisterAccount
{
    public interface RegisterAccountDataStore
    {
        string VerifyEmail { get; set; }
    }
}
