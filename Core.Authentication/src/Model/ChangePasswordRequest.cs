namespace Core.Authentication.Model
{
    /// <summary>
    /// The change-password form. The server answers with one of
    /// GTConstant.ChangePasswordResponse.
    /// </summary>
    public class ChangePasswordRequest
    {
        public string CurrentPassword { get; set; }

        public string Password { get; set; }

        public string ConfirmedPassword { get; set; }
    }
}
