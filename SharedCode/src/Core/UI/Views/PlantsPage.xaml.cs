/*
 * Colors the parent navigation bar from the current theme once the page is attached, and clears a
 * list's selection after each non-null item tap.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Core.UI.Views
{
    public partial class PlantsPage : ContentPage
    {
        #region Overrides of Element
        protected override void OnParentSet()
        {
            base.OnParentSet();
            // Only a NavigationPage parent is recolored; any other parent, or none, is left as is.
            if (Parent is NavigationPage navigationPage)
            {
                navigationPage.BarBackgroundColor = Core.Utility.ThemeManager.Current.LannelorBackgroundColor;
                navigationPage.BarTextColor = Core.Utility.ThemeManager.Current.NavToolBarTextColor;
            }
        }
        #endregion

        #region Event Handler
        private void ListPlantPage_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // A null item returns early and keeps the selection.
            if (e.Item == null) return;

            Task.Delay(500);

            if (sender is ListView listView)
            {
                // Clearing SelectedItem removes the tapped row's highlight.
                listView.SelectedItem = null;
            }
        }
        #endregion
    }
}
