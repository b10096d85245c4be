using System;
using System.Net.Http;
using System.Threading.Tasks;
using Core.Utility;
using Core.Utility.Properties;

namespace Core.UI.SyncTasks
{
    /// <summary>
    /// Tells whether the app's cloud server answers before uploads are tried.
    /// </summary>
    public static class Reachability
    {
        private static readonly HttpClient _httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        /// <summary>
        /// True when the server of the current environment gives any HTTP answer within 10 s; a
        /// refused connection, a name that does not resolve or a timeout give false.
        /// </summary>
        public static async Task<bool> IsServerReachableAndRunning()
        {
            try
            {
                using (var response = await _httpClient.GetAsync(PropertyGenerator.GetServerURL()))
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.Debug(e.Message);
                return false;
            }
        }
    }
}
