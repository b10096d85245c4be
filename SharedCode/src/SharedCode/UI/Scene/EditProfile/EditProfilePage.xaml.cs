/*
 * Hosts the profile-editing form: the constructor links router, interactor and presenter and binds
 * the form to the presenter, while appearing and disappearing turn the interactor's form-update
 * watching on and off.
 */
using Core.Utility;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.PlatformConfiguration;
using NavigationPage = Xamarin.Forms.NavigationPage;

namespace SharedCode.UI.Scene.EditProfile
{
    public partial class EditProfilePage : ContentPage
    {
        public EditProfilePresenter Presenter { get; private set; }

        public EditProfilePage(EditProfileDataPassing dataPassing)
        {
            InitializeComponent();

            // With no account in the passed store, the passed object is used as the router;
            // otherwise a new router with a fresh interactor replaces it.
            if (dataPassing.DataStore.account == null)
            {
                ((EditProfileRouter)dataPassing).ScenePage = this;
            }
            else
            {
                dataPassing = new EditProfileRouter { ScenePage = this, DataStore = new EditProfileInteractor() };
            }

            Presenter = new EditProfilePresenter(dataPassing);
            BindingContext = Presenter;
            On<iOS>().SetUseSafeArea(true);
            entryFirstName.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence);
            entryLastName.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence);
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // Only a navigation-page parent gets the themed bar colors.
            if (Parent is NavigationPage navigationPage)
            {
                navigationPage.BarBackgroundColor = ThemeManager.Current.LannelorBackgroundColor;
                navigationPage.BarTextColor = ThemeManager.Current.NavToolBarTextColor;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Paired with the call in OnDisappearing, so watching runs only while the page is
            // shown.
            Presenter?.Interactor.WatchFormUpdate();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            Presenter?.Interactor.UnWatchFormUpdate();
        }

        /// <summary>
        /// Focus event handler that hands the email check to the presenter.
        /// </summary>
        void CheckEmailValidity(object sender, FocusEventArgs e) => Presenter?.CheckEmailValidity();
    }
}
