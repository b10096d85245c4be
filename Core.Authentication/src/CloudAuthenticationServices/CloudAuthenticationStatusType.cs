namespace Core.Authentication.CloudAuthenticationServices
{
    /// <summary>
    /// Stored values are fixed at 0 to 2. Renumbering would change the meaning of any persisted or
    /// compared integers.
    /// </summary>
    public enum CloudAuthenticationStatusType
    {
        Anonymous = 0,
        OnPasswordLogin = 1,
        PasswordLoggedIn = 2,
        /// <summary>
        /// A password account is asked for, but no user is signed in.
        /// </summary>
        UNAUTHENTICATE = 3
    }
}
