namespace Core.Utility.Dialog
{
    /// <summary>
    /// The platform's extended dialogs, set by the platform when its activity starts (as
    /// UserDialogs.Instance is).
    /// </summary>
    public static class UserDialogsExtention
    {
        public static IUserDialogsExtention Instance { get; set; }
    }
}
