using System;
using Xamarin.Forms;

namespace Core.Utility
{
    /// <summary>
    /// Process-wide session state and sensor model checks. Values are kept only in memory, so they
    /// start from their defaults on every launch.
    /// </summary>
    public static class GlobalValues
    {
        public static bool IsMockup { get; set; }

        /// <summary>
        /// Root folder path name for app
        /// </summary>
        public static string RootPath { get; set; }

        public static AppType App { get; set; } = AppType.SmartRock;

        public static SensorType SensorType { get; set; } = SensorType.SmartRock2;

        public static AppStatus AppStatus { get; set; } = AppStatus.IsInactive;

        public static Page AppRootPage { get; set; }

        public static byte[] SplashScreenLogoBytes { get; set; }

        public static bool HasSplashScreenLogo() =>
            SplashScreenLogoBytes != null && SplashScreenLogoBytes.Length > 0;

        /// <summary>
        /// Disable BLE in this session
        /// </summary>
        public static bool BLEDisableInThisSession { get; set; }

        /// <summary>
        /// Disable location in this session
        /// </summary>
        public static bool LocationDisableInThisSession { get; set; }

        /// <summary>
        /// Signifies that location is disabled by user interaction
        /// </summary>
        public static bool LocationForbiddenInThisSession { get; set; }

        public static string SelectedProducerUUID { get; set; }

        /// <summary>
        /// Action when user click on push notification when App is in background or closed.
        /// </summary>
        public static string PushnotificationAction { get; set; }

        /// <summary>
        /// Signify Modify View
        /// </summary>
        public static bool ModifyView { get; set; } = false;

        public static Uri ImportUri = null;

        public static Uri InvitationUri = null;

        /// <summary>
        /// The model is trimmed and compared as an integer; null, blank or non-numeric input gives
        /// false. Models from 900130 up count as SR3 unless listed in
        /// GTConstant.SmartRock2Above900130, so "900129" gives false.
        /// </summary>
        public static bool IsSR3Sensor(string model)
        {           
            if (int.TryParse(model?.Trim(), out int intModel))
            {
                if (intModel >= 900130)
                {
                    if (GTConstant.SmartRock2Above900130.Contains(intModel))
                    {
                        return false;
                    }

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Uses the same parsing as IsSR3Sensor. True only for models listed in
        /// GTConstant.SmartRockWithFirmwareV2.
        /// </summary>
        public static bool IsFirmwareV2(string model)
        {
            if (int.TryParse(model?.Trim(), out int intModel))
            {
                if (GTConstant.SmartRockWithFirmwareV2.Contains(intModel))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Indicate sensor using firmware version 5
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static bool IsFirmwareV5(string model)
        {
            if (int.TryParse(model?.Trim(), out int intModel))
            {
                if (GTConstant.SmartRockWithFirmwareV5.Contains(intModel))
                {
                    return true;
                }
            }

            return false;
        }

    }
}
