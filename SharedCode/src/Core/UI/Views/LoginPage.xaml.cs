/*
 * Builds the login screen, binds a new view model to it, and routes taps on the forgot-password
 * and learn-more labels to that view model's commands. Back navigation depends on the top page of
 * the navigation stack when the page is constructed. A navigation-page parent takes its bar colors
 * from the current theme.
 */
using System.Linq;
using Core.Utility;
using Core.Utility.Services;
using Xamarin.Forms;
using Core.Utility.Popup;

namespace Core.UI.Views
{
	public partial class LoginPage : ContentPage
	{
		public LoginPage()
		{
			InitializeComponent();
			var vm = new Core.UI.ViewModels.LoginViewModel(this);

			BindingContext = vm;

			var tapRecognizerForForgotPasswordLabel = new TapGestureRecognizer();
			tapRecognizerForForgotPasswordLabel.Tapped += (s, e) =>
			{
				vm.ForgotPasswordPageCommand.Execute(s);
			};

			var tapRecognizerForLearnMoreLabel = new TapGestureRecognizer();
			tapRecognizerForLearnMoreLabel.Tapped += (s, e) =>
			{
				vm.OpenSignUpPageCommand.Execute(s);
			};

			lblForgotPassword.GestureRecognizers.Add(tapRecognizerForForgotPasswordLabel);
			lblLearnMore.GestureRecognizers.Add(tapRecognizerForLearnMoreLabel);

			// This reads the stack of the page the navigation service reports as current at
			// construction time.
			var modalPages = ServiceLocator.GetService<INavigationService>().GetCurrentPage().Navigation.NavigationStack;
			// On an empty stack, both branches are skipped and the default back button stays.
			if (modalPages.Count > 0)
			{
				var lastPage = modalPages.ToList().ElementAt(modalPages.Count - 1);

				// With MainPage on top, the back button stays but shows no title. Any other top
				// page hides it and adds a skip item that runs RouteToNextPage.
				if (lastPage is MainPage)
				{

					NavigationPage.SetBackButtonTitle(this, string.Empty);
				}
				else
				{
					NavigationPage.SetHasBackButton(this, false);
					ToolbarItems.Add(new ToolbarItem
					{
						Text = StringService.GetLocalizedString("tutorial_skip"),
						Command = new Command(vm.RouteToNextPage)
					});;
				}
			}
			if (Device.RuntimePlatform == Device.Android)
			{ 
				btnLogin.HeightRequest = 60;
			}
		}

		protected override void OnParentSet()
		{
			base.OnParentSet();

			// Bar colors are set only when the parent is a NavigationPage.
			if (Parent is NavigationPage navigationPage)
			{
                navigationPage.BarBackgroundColor = ThemeManager.Current.LannelorBackgroundColor;
                navigationPage.BarTextColor = ThemeManager.Current.NavToolBarTextColor;
			}
		}

	}
}
