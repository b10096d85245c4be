/*
 * Defines a popup layout whose content comes from its compiled XAML and which asks for no
 * navigation bar.
 */
namespace SharedCode.UI.Scene.LocationDisclosure
{
    using Syncfusion.XForms.PopupLayout;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Core.Utility.Localization;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocationDisclosurePopup : SfPopupLayout
    {
        public LocationDisclosurePopup()
        {
            InitializeComponent();
            // Sets the attached navigation-bar property to false on this popup, after the XAML
            // content has loaded.
            NavigationPage.SetHasNavigationBar(this, false);            
        }
    }
}
