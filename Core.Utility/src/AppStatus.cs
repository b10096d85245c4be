namespace Core.Utility
{
    /// <summary>
    /// Whether the app is in the foreground. The app starts inactive (IsInactive, Init), is active
    /// once resumed (Active, Inited, Foreground) and inactive again when it sleeps (Inactive).
    /// The aliases name the same two states, so a resume marked Inited by the platform and one
    /// marked Active by the app compare equal.
    /// </summary>
    public enum AppStatus
    {
        Inactive = 0,
        Active = 1,

        IsInactive = Inactive,
        Init = Inactive,
        Inited = Active,
        Foreground = Active,
    }
}
