/*
 * Builds the login page in code: a logo area above a white rounded frame that holds two stacked
 * views, sign-in and password recovery. Their visibility, texts and commands all come from
 * bindings to the LoginAccountViewModel set as binding context. The sign-in and recover buttons
 * start disabled, and a multi-trigger enables each one once its entries hold text. Focus handlers
 * on the entries swap one firmware title version for another in the hint of the enclosing input
 * layout.
 */
using System;
using Core.DI;
using Core.Authentication;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Core.Utility.Behavior;
using Core.Utility.Converter;
using Core.Utility.Custom;
using Core.Utility.Localization;
using Core.DAL.SmartRock;
using FFImageLoading.Svg.Forms;
using SharedCode.Service;
using Syncfusion.XForms.TextInputLayout;
using Core.Utility;
using Core.Database;
using SharedCode.Navigation;

namespace SharedCode.UI.Scene.LoginAccount
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginAccountPage : ContentPage
    {
      
        public LoginAccountPage()
        {
            BindingContext = new LoginAccountViewModel();
#pragma warning disable 4014
            InitializeComponent();
#pragma warning restore 4014
        }

        private void InitializeComponent()
        {
            SetBinding(BackgroundColorProperty, "AccountField.LoginBackgroundColor");
            NavigationPage.SetHasNavigationBar(this, false);

            var rootStack = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0 };

            // Logo area
            var logoGrid = new Grid
            {
                StyleId = "LoginLogoGridContainer",
                ColumnSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            var logoStack = new StackLayout
            {
                StyleId = "LoginLogoStackContainer",
                Padding = FromResources<Thickness>("SpacingExtraSmallLeftRight"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Vertical
            };
            Grid.SetRow(logoStack, 0);

            var logo = new Image
            {
                StyleId = "LoginLogo",
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 80,
                HorizontalOptions = LayoutOptions.Center
            };
            logo.SetBinding(Image.SourceProperty, "AccountField.LoginLogoImage");
            logoStack.Children.Add(logo);

            var slogan = new Label
            {
                StyleId = "LoginSlogan",
                VerticalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                Text = Translate("login_slogan"),
                FontSize = FromResources<double>("FontSizeSmallMedium")
            };
            slogan.SetBinding(Label.TextColorProperty, "AccountField.LoginTextColor");
            logoStack.Children.Add(slogan);
            logoGrid.Children.Add(logoStack);

            var watermark = new SvgCachedImage
            {
                StyleId = "LoginWatermark",
                Opacity = 0.45,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End,
                WidthRequest = 140,
                HeightRequest = 48,
                Margin = new Thickness(0, 0, 0, 5),
                Source = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("watermark_smartrockplus_white.svg")
            };
            Grid.SetRow(watermark, 1);
            logoGrid.Children.Add(watermark);
            rootStack.Children.Add(logoGrid);

            // Form container
            var loginContainer = new Frame
            {
                StyleId = "LoginContainer",
                VerticalOptions = LayoutOptions.End,
                CornerRadius = 30f,
                BackgroundColor = Color.White,
                HasShadow = false,
                Margin = new Thickness(0, 0, 0, -30),
                Padding = new Thickness(30, 30, 30, 58)
            };

            var formGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            // Sign in view
            var loginFieldContainer = new StackLayout
            {
                StyleId = "LoginFieldContainer",
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.End
            };
            loginFieldContainer.SetBinding(IsVisibleProperty, "AccountField.IsLoginViewVisible");

            var username = new Entry { StyleId = "Username" };
            var password = new Entry { StyleId = "Password" };

            var userNameTextInput = new SfTextInputLayout
            {
                StyleId = "UserNameTextInput",
                Margin = FromResources<Thickness>("SpacingSmallTop"),
                Style = FromResources<Style>("SfDefaultTextInputStyle"),
                Hint = Translate("login_usernamepassword_title")
            };
            userNameTextInput.SetBinding(SfTextInputLayout.FocusedColorProperty, "TitleColor");

            username.TextColor = FromResources<Color>("PrimaryColor");
            username.Focused += Entry_OnFocused;
            username.Unfocused += Entry_OnUnfocused;
            username.SetBinding(Entry.TextProperty, "AccountForm.UserName", BindingMode.OneWayToSource);
            username.Keyboard = Keyboard.Email;
            username.ReturnType = ReturnType.Next;
            username.Style = FromResources<Style>("SfDefaultTextInputEntryStyle");
            username.Behaviors.Add(new NextEntryBehavior { NextEntry = password });
            userNameTextInput.InputView = username;
            loginFieldContainer.Children.Add(userNameTextInput);

            var passwordTextInput = new SfTextInputLayout
            {
                StyleId = "PasswordTextInput",
                Style = FromResources<Style>("SfDefaultTextInputStyle"),
                Margin = FromResources<Thickness>("SpacingExtraSmallTop"),
                EnablePasswordVisibilityToggle = true,
                Hint = Translate("login_password")
            };
            passwordTextInput.SetBinding(SfTextInputLayout.FocusedColorProperty, "TitleColor");

            password.TextColor = FromResources<Color>("PrimaryColor");
            password.Focused += Entry_OnFocused;
            password.Unfocused += Entry_OnUnfocused;
            password.SetBinding(Entry.TextProperty, "AccountForm.Password", BindingMode.OneWayToSource);
            password.ReturnType = ReturnType.Done;
            password.SetBinding(Entry.ReturnCommandProperty, "SignInCommand");
            password.Style = FromResources<Style>("SfDefaultTextInputEntryStyle");
            password.IsPassword = true;
            password.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeNone);
            passwordTextInput.InputView = password;
            loginFieldContainer.Children.Add(passwordTextInput);

            var loginErrorLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = FromResources<Color>("PrimaryErrorColor")
            };
            loginErrorLabel.SetBinding(Label.TextProperty, "AccountForm.LoginErrorText");
            loginErrorLabel.SetBinding(IsVisibleProperty, "AccountForm.LoginHasError");
            loginFieldContainer.Children.Add(loginErrorLabel);

            var signIn = new ExtendedButton
            {
                StyleId = "SignIn",
                Style = FromResources<Style>("buttonStyle"),
                Margin = FromResources<Thickness>("SpacingSmallTop"),
                Text = Translate("login_signin"),
                IsEnabled = false
            };
            signIn.SetBinding(Button.CommandProperty, "SignInCommand");
            signIn.Triggers.Add(CreateEntriesFilledTrigger(username, password));
            loginFieldContainer.Children.Add(signIn);

            var register = new ExtendedButton
            {
                StyleId = "Register",
                Style = FromResources<Style>("buttonStyle"),
                Margin = FromResources<Thickness>("SpacingExtraSmallTop"),
                Text = Translate("login_create_new_company")
            };
            register.SetBinding(Button.CommandProperty, "CreateNewCompanyCommand");
            loginFieldContainer.Children.Add(register);

            var forgotPassword = new Label
            {
                Margin = FromResources<Thickness>("SpacingExtraSmallTop"),
                Text = Translate("login_forgot_password"),
                HorizontalTextAlignment = TextAlignment.Center,
                Style = FromResources<Style>("LinkButton")
            };
            var forgotPasswordTap = new TapGestureRecognizer();
            forgotPasswordTap.SetBinding(TapGestureRecognizer.CommandProperty, "ToogleLoginRecoverViewVisibility");
            forgotPassword.GestureRecognizers.Add(forgotPasswordTap);
            loginFieldContainer.Children.Add(forgotPassword);

            var continueAsGuest = new Label
            {
                Text = Translate("login_continue_as_guest"),
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 5, 0, 0),
                Style = FromResources<Style>("LinkButton")
            };
            var continueAsGuestTap = new TapGestureRecognizer();
            continueAsGuestTap.SetBinding(TapGestureRecognizer.CommandProperty, "ContinueAsGuestCommand");
            continueAsGuest.GestureRecognizers.Add(continueAsGuestTap);
            loginFieldContainer.Children.Add(continueAsGuest);
            formGrid.Children.Add(loginFieldContainer);

            // Recover password view
            var resetFieldContainer = new StackLayout
            {
                StyleId = "ResetFieldContainer",
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.End
            };
            resetFieldContainer.SetBinding(IsVisibleProperty, "AccountField.IsRecoverViewVisible");
            Grid.SetRow(resetFieldContainer, 1);

            var recoverEmailTextInput = new SfTextInputLayout
            {
                StyleId = "RecoverEmailTextInput",
                Margin = FromResources<Thickness>("SpacingSmallTop"),
                Style = FromResources<Style>("SfDefaultTextInputStyle"),
                Hint = Translate("all_email")
            };
            recoverEmailTextInput.SetBinding(SfTextInputLayout.FocusedColorProperty, "TitleColor");
            recoverEmailTextInput.SetBinding(SfTextInputLayout.ErrorTextProperty, "RecoverAccountForm.EmailErrorText");
            recoverEmailTextInput.SetBinding(SfTextInputLayout.HasErrorProperty, "RecoverAccountForm.EmailHasError");

            var recoverEmail = new Entry
            {
                StyleId = "RecoverEmail",
                TextColor = FromResources<Color>("PrimaryColor")
            };
            recoverEmail.Focused += Entry_OnFocused;
            recoverEmail.Unfocused += Entry_OnUnfocused;
            recoverEmail.SetBinding(Entry.TextProperty, "RecoverAccountForm.Email", BindingMode.TwoWay);
            recoverEmail.Keyboard = Keyboard.Email;
            recoverEmail.ReturnType = ReturnType.Done;
            recoverEmail.SetBinding(Entry.ReturnCommandProperty, "RecoverPasswordCommand");
            recoverEmail.Style = FromResources<Style>("SfDefaultTextInputEntryStyle");
            recoverEmailTextInput.InputView = recoverEmail;
            resetFieldContainer.Children.Add(recoverEmailTextInput);

            var recoverErrorLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = FromResources<Color>("PrimaryErrorColor")
            };
            recoverErrorLabel.SetBinding(Label.TextProperty, "RecoverAccountForm.ErrorText");
            recoverErrorLabel.SetBinding(IsVisibleProperty, "RecoverAccountForm.HasError");
            resetFieldContainer.Children.Add(recoverErrorLabel);

            var recoverPassword = new ExtendedButton
            {
                StyleId = "RecoverPassword",
                Style = FromResources<Style>("DefaultRoundedActionButtonStyle"),
                Margin = FromResources<Thickness>("SpacingSmallTop"),
                Text = Translate("login_recover_password"),
                IsEnabled = false
            };
            recoverPassword.SetBinding(Button.CommandProperty, "RecoverPasswordCommand");
            recoverPassword.Triggers.Add(CreateEntriesFilledTrigger(recoverEmail));
            resetFieldContainer.Children.Add(recoverPassword);

            var backToSignIn = new ExtendedButton
            {
                StyleId = "BackToSignIn",
                Style = FromResources<Style>("DefaultRoundedBorderActionButtonStyle"),
                Margin = FromResources<Thickness>("SpacingExtraSmallTop"),
                Text = Translate("login_signin")
            };
            backToSignIn.SetBinding(Button.CommandProperty, "ToogleLoginRecoverViewVisibility");
            resetFieldContainer.Children.Add(backToSignIn);
            formGrid.Children.Add(resetFieldContainer);

            loginContainer.Content = formGrid;
            rootStack.Children.Add(loginContainer);

            LoginLogoGridContainer = logoGrid;
            LoginLogoStackContainer = logoStack;
            LoginLogo = logo;
            LoginSlogan = slogan;
            LoginWatermark = watermark;
            LoginContainer = loginContainer;
            LoginFieldContainer = loginFieldContainer;
            UserNameTextInput = userNameTextInput;
            Username = username;
            PasswordTextInput = passwordTextInput;
            Password = password;
            SignIn = signIn;
            Register = register;
            ResetFieldContainer = resetFieldContainer;
            RecoverEmailTextInput = recoverEmailTextInput;
            RecoverEmail = recoverEmail;
            RecoverPassword = recoverPassword;
            BackToSignIn = backToSignIn;

            Content = rootStack;
        }

        /// <summary>
        /// Adds one condition per entry, and a MultiTrigger applies its setter only while every
        /// condition holds. For example, a filled username with an empty password keeps the button
        /// disabled.
        /// </summary>
        static MultiTrigger CreateEntriesFilledTrigger(params Entry[] entries)
        {
            var trigger = new MultiTrigger(typeof(Button));
            foreach (Entry entry in entries)
            {
                trigger.Conditions.Add(new BindingCondition
                {
                    Binding = new Binding("Text.Length", converter: TextNotEmptyTriggerConverter.Instance, source: entry),
                    Value = "True"
                });
            }
            trigger.Setters.Add(new Setter { Property = IsEnabledProperty, Value = true });
            return trigger;
        }

        static T FromResources<T>(string key)
        {
            // This is an unchecked cast, so a missing key or a resource of the wrong type throws.
            return (T)Application.Current.Resources[key];
        }

        static string Translate(string key)
        {
            // Passing a null service provider resolves the text once, when the page is built.
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        void Entry_OnFocused(object sender, FocusEventArgs e)
        {
            // This assumes the entry's parent is an SfTextInputLayout.
            SfTextInputLayout layout = (sender as Entry)?.Parent as SfTextInputLayout;
            layout.Hint = layout.Hint.Replace(DefaultSettings.SmartRockFirmwares[1].TitleVersion, DefaultSettings.SmartRockFirmwares[2].TitleVersion);

            if(TestCloud.RequiresBackdoor)
            {
                LoginAccount2Page availableCompaniesPage = IoCContainer.Resolve<LoginAccount2Page>();
                availableCompaniesPage.ViewModel.ListCompanies1(LoginAccount2Page.EnumCompaniesStep.Companies);
                availableCompaniesPage.ViewModel.FilterText = "x";
                availableCompaniesPage.ViewModel.FilterText = "";
            }
        }

        void Entry_OnUnfocused(object sender, FocusEventArgs e)
        {
            SfTextInputLayout layout = (sender as Entry)?.Parent as SfTextInputLayout;
            // This reverses the swap made in Entry_OnFocused.
            layout.Hint = layout.Hint.Replace(DefaultSettings.SmartRockFirmwares[2].TitleVersion, DefaultSettings.SmartRockFirmwares[1].TitleVersion);
        }
    }
}
