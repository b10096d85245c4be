using Core.BLE.Models;
using Core.Utility;
using Core.Utility.Custom;
using Xamarin.Forms;

namespace Core.UI.Views
{
    /// <summary>
    /// One sensor found by a Bluetooth scan: its name, MAC address and signal strength.
    /// </summary>
    public class BLEDeviceCell : ObservableObject
    {
        private SmartSensorDevice _device;

        public SmartSensorDevice Device
        {
            get { return _device; }
            set
            {
                _device = value;
                OnPropertyChanged(nameof(Device));
                NotifyRSSIUpdated();
            }
        }

        public int? Rssi => Device?.RSSI;

        public string Title => string.IsNullOrEmpty(Device?.DeviceName) ? Device?.MacAddress : Device.DeviceName;

        public string Subtitle => Device == null ? string.Empty
            : Device.MacAddress + (Rssi.HasValue ? "  " + Rssi.Value + " dBm" : string.Empty);

        /// <summary>
        /// Strong above -60 dBm, medium above -80, weak above -200, otherwise none.
        /// </summary>
        public ImageSource LeftImage
        {
            get
            {
                var rssi = Rssi;
                if (!rssi.HasValue || rssi <= -200)
                {
                    return ResourceManager.GetIconOfNoSignal();
                }
                if (rssi > -60)
                {
                    return ResourceManager.GetIconOfStrongSignal();
                }
                return rssi > -80 ? ResourceManager.GetIconOfMediumSignal() : ResourceManager.GetIconOfWeakSignal();
            }
        }

        /// <summary>
        /// The device updates its RSSI itself; this tells the bindings to read it again.
        /// </summary>
        public void NotifyRSSIUpdated()
        {
            OnPropertyChanged(nameof(Rssi));
            OnPropertyChanged(nameof(Title));
            OnPropertyChanged(nameof(Subtitle));
            OnPropertyChanged(nameof(LeftImage));
        }
    }
}
