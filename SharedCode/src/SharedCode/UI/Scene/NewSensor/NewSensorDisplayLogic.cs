/*
 * Declares the new sensor presenter: form and display fields, image picking, an optional-settings
 * icon and visibility flag, a minimum date-time, and a date-time picker call. The picker call
 * takes both the selected and minimum values.
 */
using System;
using SharedCode.UI.Models;
using Core.Utility.Custom;
using Core.UI.Models;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.NewSensor
{
    public interface NewSensorDisplayLogic : IPresenter
    {
        NewSensorModel.SensorFormFields FormFields { get; set; }
        NewSensorModel.SensorDisplayFormFields DisplayFormFields { get; set; }
        void DisplayImagePicker();
        void DisplayOptionalSettingsIcon(ImageSource settingsVisibleIcon);
        bool IsOptionalSettingsVisible { get; set; }
        DateTime MinimumDateTime { get; set; }
        void DisplayDateTimePickerAsync(DateTime selectedDateTime, DateTime minimumDateTime);
    }
}
