/*
 * Builds a modal registration page that links itself to a router and binds its view to a presenter
 * made from that router or from a supplied data-passing object.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Core.Utility.Pages;
using Core.UI.Scene.RegisterAccount;

namespace SharedCode.UI.Scene.RegisterAccount
{
    public partial class RegisterAccountPage2 : ModalContentPage
    {
        private RegisterAccountPresenter Presenter;

        public RegisterAccountPage2(RegisterAccountDataPassing dataPassing) : base(false)
        {
            InitializeComponent();
            if(dataPassing != null){
                // Only a router gets this page as its scene; any other data-passing implementation
                // is handed to the presenter unchanged.
                if(dataPassing is RegisterAccountRouter){
                    (dataPassing as RegisterAccountRouter).ScenePage = this;
                }
            }else{
                // With null input, a new router and interactor are created for this page.
                dataPassing = new RegisterAccountRouter(){
                                    ScenePage = this,
                                    DataStore = new RegisterAccountInteractor()
                                };
            }
            this.Presenter = new RegisterAccountPresenter(dataPassing);
            this.On<iOS>().SetUseSafeArea(true);
            this.BindingContext = this.Presenter;
        }
    }
}
