using System.Threading;
using System.Threading.Tasks;
using Core.Authentication.Model;

namespace Core.Authentication.CloudAuthenticationServices.Mockup
{
    /// <summary>
    /// This class seeks to mock Cloud services inputs in order to
    /// simulate a valid login based up none real inputs. This class
    /// is important to test our logical code in the CloudAuthenticationServiceManager.
    /// </summary>
    public class ImpPlatformApi
    {
        public class ImpPlatformApiMock : IPlatformApi
        {
            /// <summary>
            /// Returned by RequestLoggedInfo. It is null unless the test assigns it.
            /// </summary>
            public RequestLoggedInfoResult userInfo { get; set; }
            /// <summary>
            /// Returned by RequestLatestAppVersion for every appType.
            /// </summary>
            public AppDetails appInfo { get; set; }

            /// <summary>
            /// No request is made. The cancellation token is ignored.
            /// </summary>
            public async Task<RequestLoggedInfoResult> RequestLoggedInfo(CancellationToken cancellationToken = new CancellationToken())
            {
                return userInfo;
            }

            /// <summary>
            /// The device data is discarded. It always returns an empty string.
            /// </summary>
            public async Task<string> RequestUpdateDeviceInfo(DeviceApp deviceApp, CancellationToken cancellationToken = new CancellationToken())
            {
                return "";
            }

            /// <summary>
            /// appType is ignored. The same appInfo is returned for every value.
            /// </summary>
            public async Task<AppDetails> RequestLatestAppVersion(int appType, CancellationToken cancellationToken = new CancellationToken())
            {
                return appInfo;
            }
        }
    }
}
