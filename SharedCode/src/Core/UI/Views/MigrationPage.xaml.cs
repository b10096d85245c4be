/*
 * Shows the project transfer screen, binding it to a MigrationViewModel that receives the page
 * itself and supplies the title. The migrate button is enabled only for the "owner" or "admin"
 * roles. Any other role gets a disabled, recoloured button and an error message published through
 * MessagingCenter. Back presses and company-name taps are handed to the view model, and tapped
 * list rows are deselected.
 */
using System;
using System.Threading.Tasks;
using Core.Authentication.Model;
using Core.UI.ViewModels;
using Core.Utility.Messages;
using Core.Utility.Pages;
using Core.Utility.Services;
using Xamarin.Forms;
using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Core.Utility;
using NavigationPage = Xamarin.Forms.NavigationPage;
using ListView = Xamarin.Forms.ListView;

namespace Core.UI.Views
{
    public partial class MigrationPage : CustomNavBarPage
    {
        public MigrationViewModel ViewModel { get; private set; }

        [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
        public MigrationPage()
        {
            this.ShowSubTitle = false;
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // The view model must exist before the next lines, because BindingContext and Title
            // both come from it.
            ViewModel = new MigrationViewModel(this);
            BindingContext = ViewModel;
            Title = ViewModel.HeaderText;
            TransfercompanyNameLabel.Text = Account.Current.CompanyName;

            // This is an exact, case-sensitive match, so a role of "Admin" falls to the else
            // branch.
            if (Account.Current.Role == "owner" || Account.Current.Role == "admin")
            {
                Device.BeginInvokeOnMainThread(() => btnMigrate.IsEnabled = true);
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    btnMigrate.IsEnabled = false;
                    btnMigrate.BackgroundColor = ThemeManager.Current.LannelorBackgroundColor;
                    var message = new Message
                    {
                        Title = StringService.GetLocalizedString("transfer_projects_text"),
                        Text = StringService.GetLocalizedString("transfer_projects_permission_text"),
                        Type = MessageType.Error
                    };
                    // The message goes out under the "message" key with sender type object, so
                    // only subscribers registered with that key and signature receive it.
                    MessagingCenter.Send<object, Message>(this, "message", message);
                });
            }

            if (Device.RuntimePlatform == "iOS")
            {
                // Thickness takes left, top, right, bottom, which gives a larger bottom gap on
                // iOS.
                btnMigrate.Margin = new Thickness(25, 19, 25, 33);
            }

            On<iOS>().SetUseSafeArea(false);

        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // Bar colours are applied only when the page is hosted directly in a NavigationPage.
            if (this.Parent is NavigationPage navPage)
            {
                navPage.BarBackgroundColor = ThemeManager.Current.LannelorBackgroundColor;
                navPage.BarTextColor = ThemeManager.Current.NavToolBarTextColor;
            }
        }

        protected override bool OnBackButtonPressed()
        {
            ViewModel.RouteBack();
            // Returning true consumes the press, so the platform does not pop the page and
            // RouteBack alone decides where to go.
            return true;
        }

        public void OnCompanyNameTapped(object sender, EventArgs e)
        {
            ViewModel.NavigateToCompanySelection();
        }

        private void ListActivemigrationprojects_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null) return;
            Task.Delay(500);
            if (sender is ListView listView)
            {
                // Clearing the selection stops the row staying highlighted and lets the same row
                // fire ItemTapped again.
                listView.SelectedItem = null;
            }
        }
    }
}
