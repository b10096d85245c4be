/*
 * Hosts the change-password form. The constructor makes sure a ChangePasswordRouter is linked to
 * this page and holds an interactor that knows which account to update. It then makes the
 * presenter the binding context. The interactor watches the form only between OnAppearing and
 * OnDisappearing. Each entry's focus and unfocus events run the matching presenter command, which
 * drives the field validation. When the page is placed inside a NavigationPage, the bar colours
 * are taken from the theme.
 */
using Core.Utility;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using NavigationPage = Xamarin.Forms.NavigationPage;

namespace SharedCode.UI.Scene.ChangePassword
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePasswordPage : ContentPage
    {
        public ChangePasswordPresenter Presenter { get; private set; }

        /// <summary>
        /// A ChangePasswordRouter is reused as given; any other data passing is replaced by a new
        /// router whose interactor takes over the passed account.
        /// </summary>
        public ChangePasswordPage(ChangePasswordDataPassing dataPassing)
        {
            InitializeComponent();

            // A passed router is kept. A data store is created only when it lacks one, and then
            // uses the signed-in account.
            if (dataPassing is ChangePasswordRouter router)
            {
                router.ScenePage = this;
                if (router.DataStore == null)
                {
                    router.DataStore = new ChangePasswordInteractor { account = Core.Authentication.Model.Account.Current };
                }
            }
            else
            {
                // Any other data passing, including null, is replaced by a new router. Its account
                // is carried over when present, otherwise the signed-in account is used.
                dataPassing = new ChangePasswordRouter
                {
                    ScenePage = this,
                    DataStore = new ChangePasswordInteractor { account = dataPassing?.DataStore?.account ?? Core.Authentication.Model.Account.Current }
                };
            }

            // The presenter is built only after the router and data store are in place, because it
            // reads both from dataPassing.
            Presenter = new ChangePasswordPresenter(dataPassing);
            BindingContext = Presenter;
            On<iOS>().SetUseSafeArea(true);
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            if (Parent is NavigationPage navigationPage)
            {
                navigationPage.BarBackgroundColor = ThemeManager.Current.LannelorBackgroundColor;
                navigationPage.BarTextColor = ThemeManager.Current.NavToolBarTextColor;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Paired with OnDisappearing so the form is watched only while the page is shown.
            Presenter?.Interactor.WatchFormUpdate();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Presenter is null-checked but Interactor is not, so it must be set by the presenter.
            Presenter?.Interactor.UnWatchFormUpdate();
        }

        /// <summary>
        /// Each handler passes a null parameter to its command. Only Presenter is null-guarded, not
        /// the command itself.
        /// </summary>
        void CurrentPassword_Focused(object sender, FocusEventArgs e) => Presenter?.CurrentPasswordFocusedCommand.Execute(null);
        void CurrentPassword_Unfocused(object sender, FocusEventArgs e) => Presenter?.CurrentPasswordUnfocusedCommand.Execute(null);
        void Password_Focused(object sender, FocusEventArgs e) => Presenter?.PasswordFocusedCommand.Execute(null);
        void Password_Unfocused(object sender, FocusEventArgs e) => Presenter?.PasswordUnfocusedCommand.Execute(null);
        void ConfirmPassword_Focused(object sender, FocusEventArgs e) => Presenter?.ConfirmPasswordFocusedCommand.Execute(null);
        void ConfirmPassword_Unfocused(object sender, FocusEventArgs e) => Presenter?.ConfirmPasswordUnfocusedCommand.Execute(null);
    }
}
