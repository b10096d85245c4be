/*
 * Declares the sensor list presenter. It holds visibility switches for the list, scan bar and
 * button, all and selected sensors with a selected-count text, and the temperature and strength
 * averages. It also covers booster popup state and pairing, image picking and display, floor plan
 * image and sensor markers, long-press and producer flags, and tab colours.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Core.Utility;
using Core.Utility.Custom;
using SharedCode.UI.Models;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.ListSensors
{ 
    public interface ListSensorsDisplayLogic : IPresenter
    {
        void SetListVisable(bool v);
        void SetScanBarVisible(bool v);
        void SetIsButtonVisible(bool v);
        void DisplayMoreMenu(string name, IList<ImageMenuItem> menuItems);
        ObservableCollection<DisplayedSensor> AllItems { get; set; }
        bool IsListVisible { get; set; }
        ObservableCollection<DisplayedSensor> SelectedSensors { get; set; }
        /// <summary>
        /// The selected count is held as a string, ready for display, not as a number.
        /// </summary>
        string SelectedItemsCount { get; set; }
        bool DeSelectAll { get; set; }
        void ShowBoosterPopup();
        void HideBoosterPopup();
        string AverageTemperature { get; set; }
        string AverageStrength { get; set; }
        bool IsBoosterDetected { get; set; }
        /// <summary>
        /// Get-only, so callers can run the command but cannot replace it.
        /// </summary>
        Command PairBoosterCommand { get; }
        bool IsBoosterAvailable { get; set; }
        DisplayedSensor DisplayedBooster { get; set; }
        /// <summary>
        /// A plain integer counter for the booster popup, settable from outside.
        /// </summary>
        int BoosterPopupCounter { get; set; }
        void DisplayImagePicker(string operation);
        void DisplayImage(ImageSource fromStream);
        DisplayedSensor SensorForFloorPlan { get; set; }
        bool FloorPlanHasSensor { get; set; }
        ImageSource FloorPlanImage { get; set; }
        void ClearSensorMarker();
        bool IsSensorListLongPressed { get; set; }
        bool IsProducer { get; set; }
        /// <summary>
        /// updateCloud defaults to true, so a bare DeleteSensorMarker() call behaves as if true
        /// were passed.
        /// </summary>
        void DeleteSensorMarker(bool updateCloud = true);
        /// <summary>
        /// Colours of the tab bar and of its titles; they follow the status bar colour.
        /// </summary>
        Color TabViewColor { get; set; }
        Color TabTitleColor { get; set; }
    }
}
