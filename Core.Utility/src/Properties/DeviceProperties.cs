/*
 * Keeps the device token in LocalStorage behind a lazily created, double-checked singleton; reads
 * and writes go straight to storage, and each write is committed at once.
 */
using System.Text;
using Core.Utility.Custom;

namespace Core.Utility.Properties
{
    public class DeviceProperties
    {
        #region Keys
        /// <summary>
        /// The key carries a different namespace prefix from this class, and a previously saved
        /// token is found only while this exact string stays unchanged.
        /// </summary>
        private const string KeyDeviceToken = "Core.UI.Utility.PushNotificationCenter.KeyDeviceToken";
        #endregion

        #region Singleton
        private static volatile DeviceProperties _instance;
        private static readonly object _lockObj = new object();
        #endregion

        #region Instance
        private DeviceProperties()
        {
            
        }

        public static DeviceProperties Instance()
        {
            if (_instance == null)
            {
                lock (_lockObj)
                {
                    if (_instance == null)
                    {
                        _instance = new DeviceProperties();
                    }
                }
            }

            return _instance;
        }
        #endregion

        public string DeviceToken
        {
            get
            {
                return LocalStorage.GetString(KeyDeviceToken);
            }
            set
            {
                LocalStorage.Save(KeyDeviceToken, value);
                LocalStorage.Commit();
            }
        }
    }
}
