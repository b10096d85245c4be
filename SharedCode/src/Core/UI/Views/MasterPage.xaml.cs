/*
 * Menu page bound to a view model that holds this page; picking a text menu item runs its command,
 * closes the flyout and resets the list selection.
 */
using Core.UI.ViewModels;
using Core.Utility;
using Core.Utility.Custom;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Core.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterPage : ContentPage
    {
        public MasterPageViewModel vm;
        public MasterPage()
        {
            InitializeComponent();
            vm = new MasterPageViewModel(this);
            BindingContext = vm;
        }


        private void MenuItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Resetting the selection below raises this event again with a value that is not a
            // menu item, which this check ignores.
            if(e.SelectedItem is TextMenuItem)
            {
                (e.SelectedItem as TextMenuItem).Command.Execute(null);
                (Parent as MasterDetailPage).IsPresented = false;
                (sender as ListView).SelectedItem = false;
            }
        }
    }
}
