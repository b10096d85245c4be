using Core.Utility;
using SharedCode.UI.Models;

namespace SharedCode.UI.Scene.BuySensor
{
    /// <summary>
    /// Presenter for the order page. The bottom button leaves the shop.
    /// </summary>
    public class BuySensorPresenter : PresenterBase, BuySensorDisplayLogic
    {
        private string _webLink = GTConstant.BuySensorWebLink;

        public BuySensorDataPassing DataPassing { get; set; }
        public BuySensorRoutingLogic Router { get; set; }
        public BuySensorBusinessLogic Interactor { get; set; }

        public BuySensorPresenter(BuySensorDataPassing dataPassing)
        {
            DataPassing = dataPassing;
            Router = DataPassing as BuySensorRoutingLogic;
            Interactor = DataPassing.DataStore as BuySensorBusinessLogic;
            Interactor.Router = Router;
            Interactor.Presenter = this;

            Interactor.UpdateTitle();
            Interactor.UpdateSubtitle();
            Interactor.UpdateBottomButton();
        }

        public string WebLink
        {
            get => _webLink;
            set
            {
                if (SetProperty(ref _webLink, value))
                {
                    OnPropertyChanged(nameof(WebSource));
                }
            }
        }

        /// <summary>
        /// The shop address as the web view's source.
        /// </summary>
        public Xamarin.Forms.WebViewSource WebSource => new Xamarin.Forms.UrlWebViewSource { Url = WebLink };

        /// <summary>
        /// Each page the shop loads is checked; the order-finished page ends the scene.
        /// </summary>
        public void WebPageLoaded(string url)
        {
            if (BuySensorInteractor.IsOrderFinished(url))
            {
                Interactor.RouteToMainPage();
            }
        }

        protected override void ExecuteBottomButtonCommand()
        {
            Interactor.Cancel();
        }
    }
}
