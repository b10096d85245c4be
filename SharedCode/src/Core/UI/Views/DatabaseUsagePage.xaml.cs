/*
 * Modal page code-behind that binds its XAML to a new DatabaseUsageViewModel and sends the
 * hardware back button through the located navigation service.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Core.UI.ViewModels;
using Core.Utility;
using Core.Utility.Pages;
using Core.Utility.Services;

namespace Core.UI.Views
{
    public partial class DatabaseUsagePage : ModalContentPage
    {
        public DatabaseUsageViewModel ContextViewModel { get; set; }

        public DatabaseUsagePage()
        {
            InitializeComponent();

            ContextViewModel = new DatabaseUsageViewModel();
            this.BindingContext = ContextViewModel;
        }

        protected override bool OnBackButtonPressed()
        {
            var navigationService = ServiceLocator.GetService<INavigationService>();
            navigationService.GoBack();
            // Returning true marks the back press as handled, so the platform's default pop does
            // not also run after GoBack.
            return true;
        }
    }
}
