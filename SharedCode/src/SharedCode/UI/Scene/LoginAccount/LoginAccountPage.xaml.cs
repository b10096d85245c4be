/*
 * Builds a login screen that creates its presenter from a router or other data-passing object,
 * binds to that presenter, and switches between two layouts as input fields gain or lose focus. On
 * focus, the containers move to the top and the logo and watermark are hidden. On unfocus, the
 * fields sit at the bottom and the logo area expands. The navigation bar takes theme colors when
 * the page is hosted in a NavigationPage. The Register button is set to "Unselected" both on
 * construction and whenever the page disappears.
 */
using System;

using Core.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SharedCode.UI.Scene.LoginAccount
{
    public partial class LoginAccountPage : ContentPage
    {
        private LoginAccountRouter Router;
        private LoginAccountInterActor Interactor;
        private LoginAccountPresenter Presenter;

        public LoginAccountPage(LoginAccountDataPassing dataPassing)
        {
            this.InitializeComponent();
            VisualStateManager.GoToState(this.Register, "Unselected");
            if (dataPassing != null)
            {
                // Only a router gets its ScenePage pointed back at this page; any other non-null
                // data-passing object is passed to the presenter as is.
                if (dataPassing is LoginAccountRouter router)
                {
                    router.ScenePage = this;
                }
            }
            else
            {
                // With no data supplied, the page builds its own router with a fresh interactor as
                // DataStore, so the presenter always receives a non-null source.
                dataPassing = new LoginAccountRouter
                {
                    ScenePage = this,
                    DataStore = new LoginAccountInterActor()
                };
            }
            this.Presenter = new LoginAccountPresenter(dataPassing);
            this.BindingContext = this.Presenter;
            this.Init();
        }

        public static async void Navigate()
        {
            // ScenePage is left unset here because the constructor assigns it for any router it
            // receives.
            LoginAccountPage loginAccountPage = new LoginAccountPage(new LoginAccountRouter { DataStore = new LoginAccountInterActor() });
            await Application.Current.MainPage.Navigation.PushAsync(loginAccountPage);
        }

        private void Init()
        {
            Color destinationColor = ThemeManager.GenerateColorBasedOnBackground(ThemeManager.Current.LoginBackgroundColor);
            // Replaces the watermark's "fill:#bcc1c0" entry with a hex color derived from the
            // login background color.
            this.LoginWatermark.ReplaceStringMap["fill:#bcc1c0"] = $"fill:{destinationColor.ToHex()}";
            // Applies the unfocused layout at start-up; the handler does not use its sender or
            // event arguments, so nulls are accepted.
            this.Entry_OnUnfocused(null, null);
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

        private void Entry_OnFocused(object sender, FocusEventArgs e)
        {
            this.LoginContainer.VerticalOptions = LayoutOptions.FillAndExpand;
            this.LoginFieldContainer.VerticalOptions = LayoutOptions.Start;
            this.ResetFieldContainer.VerticalOptions = LayoutOptions.Start;
            this.LoginLogoGridContainer.VerticalOptions = LayoutOptions.Start;
            this.LoginLogoStackContainer.VerticalOptions = LayoutOptions.Start;
            this.LoginLogo.IsVisible = false;
            this.LoginWatermark.IsVisible = false;
            // Platforms other than iOS and Android keep whatever slogan margin they already had.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    this.LoginSlogan.Margin = new Thickness(0, 80, 0, 60);
                    break;

                case Device.Android:
                    this.LoginSlogan.Margin = new Thickness(0, 45, 0, 45);
                    break;
            }
        }

        private void Entry_OnUnfocused(object sender, FocusEventArgs e)
        {
            this.LoginContainer.VerticalOptions = LayoutOptions.End;
            this.LoginFieldContainer.VerticalOptions = LayoutOptions.End;
            this.ResetFieldContainer.VerticalOptions = LayoutOptions.End;
            this.LoginLogoGridContainer.VerticalOptions = LayoutOptions.FillAndExpand;
            this.LoginLogoStackContainer.VerticalOptions = LayoutOptions.CenterAndExpand;
            this.LoginLogo.IsVisible = true;
            // The slogan gets a 10-unit top margin only when splash logo bytes exist; otherwise it
            // has zero margin.
            this.LoginSlogan.Margin = GlobalValues.SplashScreenLogoBytes == null ? new Thickness() : new Thickness(0, 10, 0, 0);
            // On narrow iOS screens (MainPage width 330 or less), the slogan uses the smaller font
            // and the watermark stays hidden.
            if (Device.RuntimePlatform == Device.iOS && Application.Current.MainPage.Width <= 330)
            {
                this.LoginSlogan.FontSize = (double)Application.Current.Resources["FontSizeSmallMedium"];
                this.LoginWatermark.IsVisible = false;
            }
            else
            {
                this.LoginSlogan.FontSize = (double)Application.Current.Resources["FontSizeMedium"];
                // Elsewhere, the watermark is shown only when a splash screen logo is available.
                this.LoginWatermark.IsVisible = GlobalValues.HasSplashScreenLogo();
            }
        }


        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            VisualStateManager.GoToState(this.Register, "Unselected");
        }
    }
}
