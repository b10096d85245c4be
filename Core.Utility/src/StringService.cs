/*
 * Looks up localized strings in the app's resource file, using the UI culture captured when the
 * class is first used. In mockup mode the key itself is returned, so every text equals its key.
 * The second overload inserts arguments into the looked-up string with string.Format.
 */
using System;
using System.Text;
using System.Threading;
using Core.Utility.Resx;

namespace Core.Utility
{
    public static class StringService
    {
        /// <summary>
        /// Read once during static initialization, so later changes to the thread's UI culture are
        /// not picked up.
        /// </summary>
        private static System.Globalization.CultureInfo cultureInfo = Thread.CurrentThread.CurrentUICulture;

        public static string GetLocalizedString(string key)
        {
            if (GlobalValues.IsMockup)
            {
                return key;
            }
            else
            {
                try
                {
                    return AppStringResources.ResourceManager.GetString(key, cultureInfo);
                } 
                catch(Exception ex)
                {
                    return AppStringResources.ResourceManager.GetString(key, cultureInfo);
                }
            }
        }

        /// <summary>
        /// In mockup mode the key itself serves as the format string; for example, key "count {0}"
        /// with argument 5 gives "count 5".
        /// </summary>
        public static string GetLocalizedString(string key, params object[] args)
        {
            if (GlobalValues.IsMockup)
            {
                return string.Format(GetLocalizedString(key), args);
            }
            else
            {
                try
                {
                    return string.Format(AppStringResources.ResourceManager.GetString(key, cultureInfo), args);
                }
                catch (Exception ex)
                {
                    return string.Format(GetLocalizedString(key), args);
                }
            }
        }
    }
}
