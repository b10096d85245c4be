/*
 * Copies each sensor the presenter holds as selected into the long-press list view's selected
 * items.
 */
using Syncfusion.ListView.XForms.Control.Helpers;
using Xamarin.Forms;
using Syncfusion.ListView.XForms;
using Xamarin.Essentials;
using SharedCode.UI.Scene.DisplayBoosterPopup;
using Core.Utility.Pages;
namespace SharedCode.UI.Scene.ListSensors
{
    public partial class ListSensorsPage : CustomNavBarPage
    {
        private void SelectIndex()
        {
            foreach (DisplayedSensor item in ContextPresenter.SelectedSensors)
            {
                // Nothing is cleared first, so items already in SelectedItems stay there.
                SensorListLongPressed.SelectedItems.Add(item);
            }
        }
    }
}
