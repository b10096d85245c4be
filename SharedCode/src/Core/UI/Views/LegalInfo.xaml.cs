/*
 * Modal legal-information page that hides the navigation bar, binds to a view model given a
 * reference to this page, and passes back-button presses to that view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

#pragma warning disable XA0006 // Invalid XmlnsDefinitionAttribute value
using Core.Utility.Pages;
#pragma warning restore XA0006 // Invalid XmlnsDefinitionAttribute value
using Core.UI.ViewModels;

namespace Core.UI.Views
{
    public partial class LegalInfo : ModalContentPage
    {
        public LegalInfoViewModel lvm { get; private set; }

        public LegalInfo()
        {
            InitializeComponent();
            lvm = new LegalInfoViewModel(this);
            this.BindingContext = lvm;
            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override bool OnBackButtonPressed()
        {
            lvm.BackButtonPressed(this);
            // Returning true suppresses the default back navigation, leaving the outcome to the
            // view model.
            return true;
        }
    }
}
