namespace Core.Utility
{
    /// <summary>
    /// Version information of the installed app, supplied by the platform head.
    /// </summary>
    public interface IAppInfo
    {
        string AppVersion { get; }

        int TargetSDKVersion { get; }
    }
}
