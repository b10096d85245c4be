/*
 * A modal page for creating or editing a sensor. The constructor links a router, a data store and
 * a presenter, binds the presenter, and removes table sections and cells based on whether a sensor
 * already exists, whether it has data, the app type and whether the account is anonymous. The
 * optional-settings section starts out removed and is added or removed whenever the presenter
 * reports a change to IsOptionalSettingsVisible. Tap handlers pass work to the presenter's
 * interactor. The property subscription and form watching start in OnAppearing and stop in
 * OnDisappearing, so they run only while the page is shown.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.Pages;
using Core.Authentication.Model;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using System.Collections.Generic;

namespace SharedCode.UI.Scene.NewSensor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewSensorPage : ModalContentPage
    {
        /// <summary>
        /// Kept in a field so OnDisappearing can unsubscribe the same delegate instance that
        /// OnAppearing subscribed; a new lambda there would not match it.
        /// </summary>
        System.ComponentModel.PropertyChangedEventHandler PropertyChangedHandler;
        private NewSensorRouter _router;
        private NewSensorDataPassing _newSensorDataPassing;

        private bool IsEdit { get; set; }
        public NewSensorPresenter Presenter { get; private set; }

        public NewSensorPage(NewSensorDataPassing newSensorDataPasing)
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);

            _newSensorDataPassing = newSensorDataPasing;

            if (newSensorDataPasing != null)
            {
                // A supplied data-passing object is treated as the router, and this page becomes
                // the router's scene page.
                _router = newSensorDataPasing as NewSensorRouter;
                _router.ScenePage = this;
            }
            else
            {
                // With no input, the page builds its own router with a new interactor as the data
                // store, so it can open on its own.
                newSensorDataPasing = new NewSensorRouter
                {
                    ScenePage = this,
                    DataStore = new NewSensorInteractor()
                };
                _newSensorDataPassing = newSensorDataPasing;
                _router = newSensorDataPasing as NewSensorRouter;
            }
            Presenter = new NewSensorPresenter(newSensorDataPasing);
            BindingContext = Presenter;

            // The optional section is removed first so the later SetOptionalSettingsVisable call
            // adds it back only when the presenter says it is visible.
            SensorTable.Root.Remove(OpenSettingsSection);
            Presenter.DP = DP;
            Presenter.TP = TP;

            PropertyChangedHandler = (sender, e) =>
            {
                if (e.PropertyName.Equals("IsOptionalSettingsVisible"))
                {
                    SetOptionalSettingsVisable();
                }
            };

            // Tapping the connection cell retries only when the form fields currently allow a
            // retry.
            SensorConnectionCell.Tapped += (sender, args) =>
            {
                if (Presenter.DisplayFormFields.IsRetryEnabled)
                {
                    Presenter?.RetryCommand.Execute(this);
                }
            };

            SetOptionalSettingsVisable();
            SetSensorConnectionSectionVisible();
            SetTaggedUserCellVisibility();
            ToggleLogIntervalCellVisibility();
            ToggleStartTimeCellVisibility();
        }

        /// <summary>
        /// An existing sensor needs no connection step, so the section stays only when creating a
        /// new sensor.
        /// </summary>
        private void SetSensorConnectionSectionVisible()
        {
            if (_newSensorDataPassing.DataStore.Sensor != null)
            {
                SensorTable.Root.Remove(SensorConnectionSection);
            }
        }

        /// <summary>
        /// Outside LoveSponge_iOS, this cell is dropped when there is no sensor or it has no data.
        /// On LoveSponge_iOS it is always kept.
        /// </summary>
        private void ToggleLogIntervalCellVisibility()
        {
            if (GlobalValues.App != AppType.LoveSponge_iOS)
            {
                if (_newSensorDataPassing.DataStore.Sensor == null || !_newSensorDataPassing.DataStore.Sensor.HasData)
                    OpenSettingsSection.Remove(LogIntervalCell);
            }
        }

        /// <summary>
        /// Same rule as ToggleLogIntervalCellVisibility, applied to the start time cell.
        /// </summary>
        private void ToggleStartTimeCellVisibility()
        {
            if (GlobalValues.App != AppType.LoveSponge_iOS)
            {
                if (_newSensorDataPassing.DataStore.Sensor == null || !_newSensorDataPassing.DataStore.Sensor.HasData)
                    OpenSettingsSection.Remove(SensorStartTimeCell);
            }
        }

        private void SetOptionalSettingsVisable()
        {
            // Example: if the section is absent and visibility is true, isAdd is set. If the
            // presenter is null, the ?? true makes isRemove false, so a missing presenter never
            // removes the section. The Contains checks stop it from being added twice.
            bool isAdd = !SensorTable.Root.Contains(OpenSettingsSection) && Presenter?.IsOptionalSettingsVisible == true;
            bool isRemove = SensorTable.Root.Contains(OpenSettingsSection) && !(Presenter?.IsOptionalSettingsVisible ?? true);

            if (isAdd)
                SensorTable.Root.Add(OpenSettingsSection);
            else if (isRemove)
                SensorTable.Root.Remove(OpenSettingsSection);
        }

        private void SetTaggedUserCellVisibility()
        {
            // Only one user-tag cell is kept: anonymous accounts keep the entry cell, and
            // signed-in accounts keep the picker.
            if (Account.Current.IsAnonymous)
                OpenSettingsSection.Remove(UserTagPickerCell);
            else
                OpenSettingsSection.Remove(UserTagEntryCell);
        }

        private void Handle_Optional_Tapped(object sender, System.EventArgs e)
        {
            Presenter.Interactor?.ChangeOptionalSettingsVisible();
        }

        private void Handle_PouringTime_Tapped(object sender, System.EventArgs e)
        {
            Presenter.Interactor?.SetPouringTime();
        }

        private void Handle_Mix_Tapped(object sender, System.EventArgs e)
        {
            Presenter.Interactor?.SetMix();
        }

        private void Handle_Image_Tapped(object sender, System.EventArgs e)
        {
            Presenter.Interactor?.SetPhoto();
        }

        private void Handle_Threshold_Tapped(object sender, System.EventArgs e)
        {
            Presenter.Interactor?.SetThreshold();
        }

        /// <summary>
        /// Returning true stops the platform from popping the page itself, so cancellation always
        /// goes through CancelCommand.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Presenter.CancelCommand.Execute(this);
            return true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // When the page is reached from the tag-sensor tutorial, it routes straight back and
            // returns before subscribing. Removing the handler later in OnDisappearing is then a
            // no-op.
            if (_router.IsComingFromTagSensorTutorial)
            {
                _router.RouteBack();
                return;
            }
            if (Presenter != null)
            {
                Presenter.PropertyChanged += PropertyChangedHandler;
            }
            Presenter.Interactor?.WatchFormUpdate();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (Presenter != null)
            {
                Presenter.PropertyChanged -= PropertyChangedHandler;
            }
            Presenter.Interactor?.UnWatchFormUpdate();
        }
    }
}
