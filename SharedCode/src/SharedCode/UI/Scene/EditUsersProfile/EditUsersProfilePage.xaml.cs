/*
 * Runs the screen for editing a user's profile, with a presenter as binding context and a toolbar
 * delete command bound to it. The constructor keeps the passed router when its data store already
 * holds an account, and otherwise builds a new router with a new interactor. Form watching starts
 * in OnAppearing and stops in OnDisappearing, so the two stay paired across navigation.
 */
using System;
using Core.UI.Scene.EditUsersProfile;
using Core.Utility;
using Core.Utility.Localization;
using Core.Utility.Services;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using NavigationPage = Xamarin.Forms.NavigationPage;

namespace SharedCode.UI.Scene.EditUsersProfile
{
    public partial class EditUsersProfilePage : ContentPage
    {
        public EditUsersProfilePresenter Presenter { get; private set; }

        public EditUsersProfilePage(EditUsersProfileDataPassing dataPassing)
        {
            try
            {
                // A failure here is only logged, and construction carries on regardless.
                this.InitializeComponent();
            }
            catch (Exception e)
            {
                Logger.Debug(e);
            }

            // The account path casts the argument to EditUsersProfileRouter, so any other
            // implementation would throw here.
            if (dataPassing.DataStore.Account != null)
            {
                ((EditUsersProfileRouter)dataPassing).ScenePage = this;
            }else{
                // Without an account, the passed object is dropped and this page owns a new router
                // and interactor.
                dataPassing = new EditUsersProfileRouter
                {
                    ScenePage = this,
                    DataStore = new EditUsersProfileInteractor()
                };
            }

            Presenter = new EditUsersProfilePresenter(dataPassing);
            // XAML bindings resolve against the presenter.
            BindingContext = Presenter;

            ToolbarItems.Add(new ToolbarItem()
            {
                Text = StringService.GetLocalizedString("all_delete"),
                Command = Presenter.DeleteUser
            });

            On<iOS>().SetUseSafeArea(true);

            // Pages pushed from this one show a back button with no text.
            NavigationPage.SetBackButtonTitle(this, string.Empty);

            entryFirstName.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence);
            entryLastName.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence);
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // Bar colours are applied only when the parent is a NavigationPage.
            var parent = Parent as NavigationPage;
            if (parent != null)
            {
                parent.BarBackgroundColor = ThemeManager.Current.LannelorBackgroundColor;
                parent.BarTextColor = ThemeManager.Current.NavToolBarTextColor;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Presenter?.Interactor.WatchFormUpdate();

            // Hint text is reformatted only when a role is already shown.
            if (!string.IsNullOrEmpty(roleLabel.Text))
            {
               Presenter?.FormatHintText();
            }

            Presenter.SetSelectedProjectsLabel();
        }


        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Presenter.Interactor?.UnWatchFormUpdate();
        }

        void RoleDefinitions_OnClicked(object sender, EventArgs e)
        {
            // Role selection is handed to the interactor.
            Presenter.Interactor?.PickRole();
        }
    }
}
