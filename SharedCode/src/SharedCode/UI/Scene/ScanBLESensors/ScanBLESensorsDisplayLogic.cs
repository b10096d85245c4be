/*
 * Declares the BLE scanning presenter: an observable collection of found sensors, a scan bar
 * switch, a get-only sort command and a read-only flag for whether a section is present.
 */
using Core.BLE.Models;
using SharedCode.UI.Models;
using Xamarin.Forms;
using Core.Utility.Custom;

namespace SharedCode.UI.Scene.ScanBLESensors
{
    public interface ScanBLESensorsDisplayLogic : IPresenter
    {
        System.Collections.ObjectModel.ObservableCollection<DisplayedBLESensor> AllItems { get; set; }
        void SetScanBarVisible(bool v);
        Command SortCommand { get;  }
        bool IsSectionAvailable { get; }
    }
}
