namespace Core.Authentication.Model
{
    /// <summary>
    /// The latest published version of an app. AppVersion is parsed with System.Version.
    /// ForceUpdate makes the update prompt impossible to dismiss.
    /// </summary>
    public class AppDetails
    {
        public string AppVersion { get; set; }

        public bool ForceUpdate { get; set; }
    }
}
