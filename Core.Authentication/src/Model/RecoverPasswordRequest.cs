namespace Core.Authentication.Model
{
    /// <summary>
    /// Asks the server to send a password-reset mail to this address.
    /// </summary>
    public class RecoverPasswordRequest
    {
        public string Email { get; set; }
    }
}
