/*
 * Hosts the gradient graph scene. The constructor builds the presenter from the data-passing
 * object, gives the router a reference back to this page, and binds the page to the presenter. It
 * also turns on the iOS safe area and hides the standard navigation bar. Later lifecycle hooks
 * dismiss the loading dialog and apply theme colors to any navigation page parent.
 */
using Core.DAL.DBServices;
using Core.Utility;
using Core.Utility.Localization;
using Core.Utility.Pages;
using SharedCode.UI.Scene.NewGradient;
using Syncfusion.XForms.TabView;
using Acr.UserDialogs;
using Core.DAL.DBModel;
using Core.Utility.Custom;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using NavigationPage = Xamarin.Forms.NavigationPage;

namespace SharedCode.UI.Scene.DisplayGradientGraph
{
	public partial class DisplayGradientGraphPage : CustomNavBarPage
	{
		public DisplayGradientGraphPresenter ContextPresenter { get; set; }

		public DisplayGradientGraphDataPassing DataPassing { get; set; }

		public DisplayGradientGraphPage(DisplayGradientGraphDataPassing dataPassing)
		{
			ShowSubTitle = false;
			InitializeComponent();
			DataPassing = dataPassing;
			ContextPresenter = new DisplayGradientGraphPresenter(DataPassing);
			((DisplayGradientGraphRouter)DataPassing).SceneView = this;
			BindingContext = ContextPresenter;
			On<iOS>().SetUseSafeArea(true);
			NavigationPage.SetHasNavigationBar(this, false);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Clears any loading indicator once the page is visible.
			UserDialogs.Instance.HideLoading();
		}

		protected override void OnParentSet()
		{
			base.OnParentSet();

			if (Parent is NavigationPage nav)
			{
				nav.BarBackgroundColor = ThemeManager.Current.LannelorBackgroundColor;
				nav.BarTextColor = ThemeManager.Current.NavToolBarTextColor;
			}
		}
	}
}
