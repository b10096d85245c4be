namespace SharedCode.UI.Scene.LoginAccount
{
    /// <summary>
    /// Backing fields of the login colours declared in LoginAccountDataContainer.cs.
    /// </summary>
    public partial class LoginAccountField
    {
        private Xamarin.Forms.Color _loginBackgroundColor;
        private Xamarin.Forms.Color _loginTextColor;
    }
}
