using Core.Utility;
using Core.Utility.Services;

namespace SharedCode.UI.Scene.BuySensor
{
    /// <summary>
    /// Interactor for ordering sensors on the web shop; it is also the scene's data store.
    /// </summary>
    public class BuySensorInteractor : BuySensorBusinessLogic, BuySensorDataStore
    {
        public BuySensorRoutingLogic Router { get; set; }

        public BuySensorDisplayLogic Presenter { get; set; }

        public void Cancel()
        {
            Router?.RouteBack();
        }

        /// <summary>
        /// Called when the shop reports a finished order, so the app returns to its main page.
        /// </summary>
        public void RouteToMainPage()
        {
            Router?.RouteToMainPage();
        }

        /// <summary>
        /// True when the shop has reached its order-finished page.
        /// </summary>
        public static bool IsOrderFinished(string url)
        {
            return !string.IsNullOrEmpty(url) && url.StartsWith(GTConstant.BuySensorWebSuccessLink, System.StringComparison.OrdinalIgnoreCase);
        }

        public void UpdateTitle()
        {
            Presenter?.DisplayTitle(StringService.GetLocalizedString("order_sensors_text"));
        }

        public void UpdateSubtitle()
        {
        }

        public void UpdateBottomButton()
        {
            Presenter?.DisplayButtonText(StringService.GetLocalizedString("all_cancel_uppercase"));
            Presenter?.SetButtomButtonEnable(true);
        }

        public void WatchFormUpdate()
        {
        }

        public void UnWatchFormUpdate()
        {
        }

        public void ChangeOptionalSettingsVisible()
        {
        }
    }
}
