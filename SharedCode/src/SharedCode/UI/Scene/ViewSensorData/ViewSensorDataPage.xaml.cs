/*
 * Drives the sensor data screen. The constructor registers the page with its router, builds the
 * presenter from the same data-passing object and makes it the binding context. Each appearance
 * refreshes the UI and subscribes to sensor, device-state and download-complete events through the
 * presenter's interactor, and each disappearance unsubscribes and cancels pending work.
 */
using Xamarin.Forms;
using Core.Utility;
using Core.Utility.Pages;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using NavigationPage = Xamarin.Forms.NavigationPage;
using Xamarin.Essentials;

namespace SharedCode.UI.Scene.ViewSensorData
{
	public partial class ViewSensorDataPage : CustomNavBarPage
	{
		ViewSensorDataPresenter Presenter
		{
			get;
			set;
		}

		public ViewSensorDataPage(ViewSensorDataDataPassing dataPassing)
		{
			ShowSubTitle = true;
			InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, false);

			(dataPassing as ViewSensorDataRouter).ScenePage = this;
		
			// The presenter receives the same object the router was cast from, so page, router and
			// presenter share it.
			Presenter = new ViewSensorDataPresenter (dataPassing);
			Presenter.DP = DP;
			Presenter.TP = TP;
			On<iOS>().SetUseSafeArea(true);
			BindingContext = Presenter;
		}

		protected override void OnParentSet()
		{
			base.OnParentSet();
			// Bar colours are applied only when the page sits directly inside a NavigationPage.
			if (Parent is NavigationPage navigationPage)
			{
				navigationPage.BarBackgroundColor = ThemeManager.Current.LannelorBackgroundColor;
				navigationPage.BarTextColor = ThemeManager.Current.NavToolBarTextColor;
			}
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// The null-conditional calls skip each step while the presenter or its interactor is
			// null.
			Presenter?.Interactor?.UpdateUI();
			Presenter?.Interactor?.UpdateSubtitle();
			Presenter?.Interactor?.SubscribeSensorPropertiesUpdate();
			Presenter?.Interactor?.SubscribeDeviceStateUpdate();
			Presenter?.Interactor?.AttachSensorDownloadCompleteHandler();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			Presenter?.Interactor?.UnsubscribeDevicePropertiesUpdate();
			Presenter?.Interactor?.UnsubscribeSensorPropertiesUpdate();
			Presenter?.Interactor?.UnsubscribeDeviceStateUpdate();
			// Cancelling here stops the AI check and the sensor connection once the page is
			// hidden.
			Presenter?.Interactor?.CancelAICheck();
			Presenter?.Interactor?.CancelSensorConnection();
			Presenter?.Interactor?.DetachSensorDownloadCompleteHandler();
		}
	}
}
