/*
 * Wires the About scene. The constructor takes the router as data passing and finds the interactor
 * in its DataStore. It then links the interactor to this presenter and the router before calling
 * Setup, which may fill Fields. The tap commands forward to the interactor and do nothing when
 * none was found.
 */
using SharedCode.UI.Models;
using SharedCore.UI.Scene.About;
using Xamarin.Forms;

namespace Core.UI.Scene.About
{
    /// <summary>
    /// Presenter of the About screen; the page binds to Fields and the tap commands.
    /// </summary>
    public class AboutPagePresenter : PresenterBase, AboutPageDisplayLogic
    {
        private AboutPageFields _fields = new AboutPageFields();

        public AboutPageBusinessLogic Interactor { get; private set; }
        public AboutPageRoutingLogic Router { get; private set; }

        public AboutPagePresenter(AboutPageDataPassing dataPassing)
        {
            // Null when the data passing object is not also the routing logic; the interactor then
            // gets a null Router.
            Router = dataPassing as AboutPageRoutingLogic;
            Interactor = dataPassing?.DataStore as AboutPageBusinessLogic;
            if (Interactor != null)
            {
                Interactor.Presenter = this;
                Interactor.Router = Router;
                Interactor.Setup();
            }
        }

        public AboutPageFields Fields
        {
            get { return _fields; }
            // SetProperty raises the change so the page's bindings update when the interactor
            // replaces the fields.
            set { SetProperty(ref _fields, value); }
        }

        /// <summary>
        /// Each read creates a new Command, so the page gets a new instance every time the binding
        /// reads the property.
        /// </summary>
        public Command AppVersionTapCommand => new Command(() => Interactor?.ShowMaintenanceDialog());

        public Command LegalInfoTapCommand => new Command(() => Interactor?.DisplayLegalInfo());

        public Command PrivacyPolicyTapCommand => new Command(() => Interactor?.DisplayPrivacyPolicy());
    }
}
