namespace Core.Authentication.Model
{
    /// <summary>
    /// The device the app runs on, as the platform records it. OSType and AppName carry the
    /// integer values of OSType and AppType as text. DeviceToken is the push-notification token.
    /// </summary>
    public class DeviceApp
    {
        public string DeviceID { get; set; }

        public string Name { get; set; }

        public string OSType { get; set; }

        public string OSVersion { get; set; }

        public string AppVersion { get; set; }

        public string AppName { get; set; }

        public string DeviceToken { get; set; }
    }
}
