/*
 * Declares the new sensor scene's logic. It covers loading and saving a sensor, setting pouring
 * time, mix and threshold, setting, editing or deleting a photo through raw image bytes, and
 * retrying the sensor connection. CancelAsync is the only member that returns a Task. The
 * presenter and router are held as properties.
 */
using System;
using System.Threading.Tasks;
using Core.Authentication;
using Core.BLE.Models;
using Core.DAL;
using Core.DAL.DBModel;
using Core.Utility;
using Core.Utility.Exceptions;
using Core.Utility.Custom;
using Core.UI.Scene.EditImage;
using Core.UI.Scene.ListSRMixes;
using Core.UI.Scene.ListUnifiedMixes;
using SharedCode.UI.Models;
using SharedCode.UI.Scene.ListSCMixes;
using SharedCode.UI.Scene.ListSensors;
using SharedCode.UI.Scene.ListThresholds;
using SharedCode.UI.Scene.ScanQRCode;
using Syncfusion.SfImageEditor.XForms;
using Xamarin.Forms;
using Core.UI.Scene.SR3Tutorials;
using CarouselView.FormsPlugin.Abstractions;

namespace SharedCode.UI.Scene.NewSensor
{
    public interface NewSensorBusinessLogic : IDetailInteractor
    {
        NewSensorDisplayLogic Presenter { get; set; }
        NewSensorRoutingLogic Router { get; set; }
        Task CancelAsync();
        void LoadSensor();
        void SetPouringTime();
        void SetMix();
        void SetThreshold();
        void Save();
        void SetPhoto();
        void EditPhoto();
        /// <summary>
        /// The same call carries both cases, with isToDelete telling deletion apart from setting
        /// the given bytes.
        /// </summary>
        void SetImageBytes(byte[] imageBytes, bool isToDelete);
        void RetrySensorConnection();
        /// <summary>
        /// The pouring time is a nullable DateTime, so callers can pass null.
        /// </summary>
        void SetSelectedPouringTime(DateTime? pouringDateTime);
    }
}
