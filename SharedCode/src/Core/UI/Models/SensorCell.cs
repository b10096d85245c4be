/*
 * Shows a sensor as a list row whose left icon reflects live signal strength. Assigning DBEntity
 * builds a LannelorDevice from the sensor and sets visibility from the project's archive state.
 * The Rssi property and NotifyRSSIUpdated push signal changes to bindings by raising a change for
 * LeftImage, whose getter works out the icon on each read.
 */
using Core.Authentication.Model;
using Core.BLE.Models;
using Core.DAL.DBModel;
using Core.UI.Utility;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.Services;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Core.UI.Models
{
    public class SensorCell : ImpEntityCellBase<Sensor>
    {
        public SensorCell()
        {
            AspectRatio = Aspect.AspectFill;
        }

        public LannelorDevice Device { get; set; }

        public override Sensor DBEntity {
            get
            {
                return base.DBEntity;
            }
            // Device is built before the base assignment, and SetValues reads Device.HasSignal, so
            // DBEntity must be assigned before SetValues runs. Section is used without a check, so
            // each assigned sensor needs one.
            set
            {
                Device = value.ToSmartSensor();
                base.DBEntity = value;
                if (DBEntity.Section.Project != null)
                {
                    IsVisible = !DBEntity.Section.Project.IsArchived;
                }
            }
        }

        public void NotifyRSSIUpdated()
        {
            OnPropertyChanged("LeftImage");
        }

        public override void SetValues()
        {
            base.SetValues();
            Subtitle = DBEntity.LastUpdateString;

            RightImage = ResourceManager.GetIconOf3dotMenu();

            // This assignment goes to the base value. The LeftImage getter below never reads it
            // and has its own no-signal fallback.
            if (!Device.HasSignal)
            {
                LeftImage = ResourceManager.GetIconOfNoSignal();
            }
        }

        public int? Rssi
        {
            // The change event fires only when reading the value back matches the new one, so
            // bindings read LeftImage again after an update.
            set
            {
                Device.RSSI = value;
                if (Device.RSSI == value)
                {
                    OnPropertyChanged("LeftImage");
                }
            }
            get
            {
                return Device?.RSSI;
            }
        }

        /// <summary>
        /// Signal bands by RSSI: above -60 is strong, -80 up to -60 is medium, and -200 up to -80
        /// is weak, so -70 gives medium. No device, no AppConnect grant, no reading, or a value of
        /// -200 or lower all give the no-signal icon. Read and unread sensors use the same bands.
        /// </summary>
        public override ImageSource LeftImage
        {
            get
            {
                if(Device != null && Account.Current.AppConnectGranted)
                {
                    if (Device.RSSI.HasValue)
                    {
                        if (!DBEntity.IsRead)
                        {
                            if (Device.RSSI > -60)
                            {
                                return ResourceManager.GetIconOfStrongSignal();
                            }
                            if (Device.RSSI <= -60 && Device.RSSI > -80)
                            {
                                return ResourceManager.GetIconOfMediumSignal();
                            }
                            if (Device.RSSI <= -80 && Device.RSSI > -200)
                            {
                                return ResourceManager.GetIconOfWeakSignal();
                            }
                        }
                        else
                        {
                            if (Device.RSSI > -60)
                            {
                                return ResourceManager.GetIconOfStrongSignal();
                            }
                            if (Device.RSSI <= -60 && Device.RSSI > -80)
                            {
                                return ResourceManager.GetIconOfMediumSignal();
                            }
                            if (Device.RSSI <= -80 && Device.RSSI > -200)
                            {
                                return ResourceManager.GetIconOfWeakSignal();
                            }
                        }
                    }
                }
                return ResourceManager.GetIconOfNoSignal();
            }
            set
            {
                base.LeftImage = value;
            }
        }
    }
}
