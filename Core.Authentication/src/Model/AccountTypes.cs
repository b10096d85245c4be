namespace Core.Authentication.Model
{
    /// <summary>
    /// Imported with "using static" by the invite-user scene, which takes no member from it.
    /// </summary>
    public static class AccountTypes
    {
    }
}
