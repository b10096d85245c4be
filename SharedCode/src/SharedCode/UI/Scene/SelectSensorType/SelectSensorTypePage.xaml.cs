/*
 * Builds the sensor-type selection screen by wiring an interactor, router and presenter together
 * and binding the page to that presenter. Taps on the sensor options pass their parameter to the
 * presenter's selection command.
 */
using Core.Utility;
using Core.Utility.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.PlatformConfiguration;
using NavigationPage = Xamarin.Forms.NavigationPage;
using Color = Xamarin.Forms.Color;
using LayoutOptions = Xamarin.Forms.LayoutOptions;

namespace SharedCode.UI.Scene.SelectSensorType
{
    public partial class SelectSensorTypePage : ContentPage
    {
        SelectSensorTypePresenter Presenter;

        public SelectSensorTypePage()
        {
            try
            {
                InitializeComponent();

                // A stack of one means the currently shown page has nothing to go back to, so the
                // back button is hidden.
                if (ServiceLocator.GetService<INavigationService>().GetCurrentPage().Navigation.NavigationStack.Count == 1)
                {
                    NavigationPage.SetHasBackButton(this, false);
                }
                lblSmartRock3.TextColor = GTColor.getLannelorBaseColor();
                lblSmartRock2.TextColor = GTColor.getLannelorBaseColor();
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
                // Rethrows after logging, so a failed setup aborts construction before SetUp runs.
                throw;
            }

            // SetUp must run before BindingContext is assigned, or the page would bind to a null
            // presenter.
            SetUp();
            On<iOS>().SetUseSafeArea(true);
            BindingContext = Presenter;
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // Bar colours apply only when a NavigationPage is the direct parent.
            if (Parent is NavigationPage currentNav)
            {
                currentNav.BarBackgroundColor = ThemeManager.Current.LannelorBackgroundColor;
                currentNav.BarTextColor = ThemeManager.Current.NavToolBarTextColor;
            }
        }

        void SetUp()
        {
            var iteractor = new SelectSensorTypeInteractor();
            SelectSensorTypeDataPassing router = new SelectSensorTypeRouter
            {
                DataStore = iteractor
            };
            Presenter = new SelectSensorTypePresenter(router);
            (router as SelectSensorTypeRouter).SceneView = this;
        }

        private void OnSmartRockTapped(object sender, EventArgs e)
        {
            TappedEventArgs tappedEventArgs = e as TappedEventArgs;

            // Parameter carries the tap gesture's CommandParameter, identifying the chosen sensor
            // type.
            Presenter?.SensorTypeSelectionCommand.Execute(tappedEventArgs.Parameter);
        }
    }
}
