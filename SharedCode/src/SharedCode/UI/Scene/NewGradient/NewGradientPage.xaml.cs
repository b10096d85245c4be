/*
 * Hosts the gradient-creation screen. It wires a shared data-passing object both to a router,
 * which gets a reference back to this page, and to a presenter that becomes the binding context.
 * Appearing starts the presenter's form watching and refreshes the selected-sensors label.
 * Disappearing stops that watching. The hardware back button is routed through the presenter's
 * cancel command.
 */
using Syncfusion.XForms.EffectsView;
using Syncfusion.XForms.TextInputLayout;
using System.ComponentModel;
using Xamarin.Forms;
using Core.Utility;
using Core.Utility.Pages;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using NavigationPage = Xamarin.Forms.NavigationPage;


namespace SharedCode.UI.Scene.NewGradient
{
    public partial class NewGradientPage : CustomNavBarPage
    {
        public NewGradientPresenter Presenter { get; private set; }

        PropertyChangedEventHandler PropertyChangedHandler;
        NewGradientRouter _router;
        NewGradientDataPassing _newGradientDataPassing;

        public NewGradientPage(NewGradientDataPassing newGradientDataPassing)
        {
            this.ShowSubTitle = false;
            InitializeComponent();

            _newGradientDataPassing = newGradientDataPassing;
            // The argument must also be a NewGradientRouter; otherwise the `as` cast gives null
            // and the next line throws.
            _router = newGradientDataPassing as NewGradientRouter;
            _router.ScenePage = this;

            Presenter = new NewGradientPresenter(newGradientDataPassing);
            On<iOS>().SetUseSafeArea(true);
            BindingContext = Presenter;
            NavigationPage.SetHasNavigationBar(this, false);

            if (Device.RuntimePlatform == Device.iOS)
            {
                btnSave.Margin = new Thickness(25, 19, 25, -1);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (Presenter != null)
            {
                // Subscriptions added here are removed in OnDisappearing, so repeated
                // appear/disappear cycles do not stack handlers.
                Presenter.PropertyChanged += PropertyChangedHandler;

                Presenter.Interactor?.WatchFormUpdate();
                Presenter.SetSelectedSensorsLabel();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (Presenter != null)
            {
                Presenter.PropertyChanged -= PropertyChangedHandler;
            }

            Presenter.Interactor?.UnWatchFormUpdate();
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // Only applies when the page is hosted in a NavigationPage; the bar colours come from
            // the current theme.
            if (Parent is NavigationPage nv)
            {
                nv.BarBackgroundColor = ThemeManager.Current.LannelorBackgroundColor;
                nv.BarTextColor = ThemeManager.Current.NavToolBarTextColor;
            }
        }

        protected override bool OnBackButtonPressed()
        {
            Presenter.CancelCommand.Execute(this);
            // Returning true marks the press as handled, so the default back navigation does not
            // run.
            return true;
        }
    }
}
