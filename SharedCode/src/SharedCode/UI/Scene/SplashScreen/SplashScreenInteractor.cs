/*
 * Runs the splash screen's startup work and routing. Start refreshes the current account and cloud
 * HTTP services, starts background services, begins a Realm backup, applies the theme, and then
 * asks the router for the next page. The smart hub page is opened after that only when hub access,
 * the hub setting and the device model all allow it, and push subscriptions come last.
 */
using System;
using System.Linq;
using Core.Authentication.Model;
using Core.DAL;
using Core.DAL.APICloudServices;
using Core.DAL.SmartRock;
using Core.UI;
using Core.UI.Utility;
using Core.Utility;
using Core.Utility.Properties;
namespace SharedCode.UI.Scene.SplashScreen
{
    public class SplashScreenInteractor
    {
        private SplashScreenRouter _router;
        private SplashScreenModel.SplashScreenOpenType _type;
        private bool _isMoveToNext;
        public bool IsMoveToNext
        {
            get
            {
                return _isMoveToNext;
            }
            set
            {
                _isMoveToNext = value;
            }
        }
        public SplashScreenInteractor(SplashScreenRouter router, SplashScreenModel.SplashScreenOpenType type)
        {
            _router = router;
            _type = type;
            Init();
        }
        private void Init()
        {
            var hijriDate = new System.Globalization.UmAlQuraCalendar();
        }
        public void Start()
        {
            // IsMoveToNext is set once routing has run, so any later Start call skips all of the
            // startup steps.
            if (IsMoveToNext)
                return;

            Account.Current.Update();
            ((Core.Authentication.CloudAuthenticationServices.CloudAuthenticationServiceManager)CloudServiceManager.Current).UpdateHttpClientServices();
            App.InitBackgroundServices();
            DBResourceManager.BackupRealmAsync();
            ThemeManager.ApplyTheme();
            _router.MoveToNextPage();
            IsMoveToNext = true;
            if (Account.Current.IsHubGranted && AppProperties.Instance().IsSmartHubEnabled) {
                // The device model matches when it equals any listed hub model, ignoring case.
                if (GTConstant.HubSupportedModel.Any(s => DeviceManager.GetModel().Equals(s, StringComparison.OrdinalIgnoreCase))) {
                    _router.MoveToSmartHub();
                }
            }
            PushNotificationCenter.SubscribeAllAsync();
        }
    }
}
