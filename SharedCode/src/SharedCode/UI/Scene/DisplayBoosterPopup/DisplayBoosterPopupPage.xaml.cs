/*
 * A popup layout whose content is defined in its XAML; the constructor loads that content and
 * hides the navigation bar.
 */
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SharedCode.UI.Scene.DisplayBoosterPopup
{
    public partial class DisplayBoosterPopupPage : SfPopupLayout
    {
        public DisplayBoosterPopupPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
