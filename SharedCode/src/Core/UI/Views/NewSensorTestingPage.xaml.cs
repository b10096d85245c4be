/*
 * Code-behind for a modal page that shows a sensor's settings in a table view and sends taps and
 * hardware back presses to a NewSensorViewModel. The parameterless constructor loads the XAML and
 * removes optional cells once, based on the app type and environment. Each other constructor
 * chains to it, then builds the view model from a MAC address, a BLE device or a stored Sensor and
 * makes it the binding context. The optional settings section is kept in a field, so it can be
 * detached from the table and added back later with the cells it still holds.
 */
using Core.DAL.DBModel;
using Core.UI.ViewModels;
using Core.Utility;
using Core.Utility.Pages;
using Core.Utility.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Core.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewSensorTestingPage : ModalContentPage
    {
        public NewSensorViewModel ViewModel { get; private set; }
        /// <summary>
        /// Holds the third root section of SensorTable, so the section is not lost while it is
        /// detached from the table.
        /// </summary>
        TableSection optionalSettingsSection;
        public NewSensorTestingPage()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception)
            {

            }
            // Relies on the XAML table having at least three sections, with optional settings at
            // index 2.
            optionalSettingsSection = (TableSection)SensorTable.Root[2];
            // Cells are removed here, before any overload runs, so every constructor gets the same
            // trimmed section.
            if (GlobalValues.App == AppType.Connect)
            {
                optionalSettingsSection.Remove(MixCalibrationCell);
            }

            // Any environment name other than "Production" keeps the start time and MAC address
            // cells.
            if (Core.Utility.Properties.AppProperties.Instance().Environment == "Production")
            {
                optionalSettingsSection.Remove(SensorStartTimeCell);
                optionalSettingsSection.Remove(MacAddressCell);
            }
        }

        public NewSensorTestingPage(string macAddress, Section section) : this()
        {
            ViewModel = new NewSensorViewModel(this, macAddress, section);
            BindingContext = ViewModel;
            Title = ViewModel.HeaderText;

            // The section starts detached for a new device, and Handle_Optional_Tapped adds it
            // back on request; the Sensor overload leaves it in the table.
            SensorTable.Root.Remove(optionalSettingsSection);
            if (GlobalValues.App == AppType.Connect)
            {
                // Each Add call appends to the end of the first section, so on IoTConnect the MAC
                // cell comes before the connection status cell.
                AddActivationStatusCell();
            }
            else if (GlobalValues.App == AppType.IoTConnect)
            {
                AddMacAddressCell();
                AddConnectionStatusCell();
            }
            // Runs after ViewModel is assigned because it reads IsLogIntervalAvaiable.
            ToggleLogIntervalCellVisibility();
        }

        public NewSensorTestingPage(BLE.Models.SmartSensorDevice device, Section section) : this()
        {
            ViewModel = new NewSensorViewModel(this, device, section);
            BindingContext = ViewModel;
            Title = ViewModel.HeaderText;

            SensorTable.Root.Remove(optionalSettingsSection);
            if (GlobalValues.App == AppType.Connect)
            {
                AddActivationStatusCell();
            }
            else if (GlobalValues.App == AppType.IoTConnect)
            {
                AddMacAddressCell();
                AddConnectionStatusCell();
            }
            ToggleLogIntervalCellVisibility();
        }

        public NewSensorTestingPage(Sensor sensor) : this()
        {
            ViewModel = new NewSensorViewModel(this, sensor);
            BindingContext = ViewModel;
            Title = ViewModel.HeaderText;
            ToggleLogIntervalCellVisibility();
        }

        /// <summary>
        /// Removal is made on the stored section object, so it still holds if that section is
        /// currently detached and is later added back.
        /// </summary>
        void ToggleLogIntervalCellVisibility()
        {
            // On Connect the log interval cell is always kept, whatever IsLogIntervalAvaiable
            // says.
            if (GlobalValues.App != AppType.Connect && !ViewModel.IsLogIntervalAvaiable)
            {
                optionalSettingsSection.Remove(LogIntervalCell);
            }
        }

        /// <summary>
        /// Builds a one-column grid cell, 72 units high, whose label shows the view model's
        /// ActivationStatusText as formatted text.
        /// </summary>
        void AddActivationStatusCell()
        {
            var activationStatusLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            // The path is resolved against the inherited BindingContext, which the constructors
            // set to ViewModel before this is called.
            activationStatusLabel.SetBinding(Label.FormattedTextProperty, "ActivationStatusText");

            var activationStatusLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                Children = { activationStatusLabel },
            };
            Grid.SetColumn(activationStatusLayout, 0);

            var ConnectionStatusGrid = new Grid
            {
                Padding = new Thickness(16, 8),
                ColumnSpacing = 0,
                ColumnDefinitions = {
                    new ColumnDefinition{ Width = GridLength.Star }
                },
                Children = { activationStatusLayout }
            };

            var connectionCell = new ViewCell
            {
                Height = 72,
                View = ConnectionStatusGrid,
            };
            SensorTable.Root[0].Add(connectionCell);
        }

        /// <summary>
        /// Same layout as the activation cell, but the label is bound to ConnectionStatusText.
        /// </summary>
        void AddConnectionStatusCell()
        {
            var connectionStatusLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            connectionStatusLabel.SetBinding(Label.FormattedTextProperty, "ConnectionStatusText");

            var connectionStatusLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                Children = { connectionStatusLabel },
            };
            Grid.SetColumn(connectionStatusLayout, 0);

            var ConnectionStatusGrid = new Grid
            {
                Padding = new Thickness(16, 8),
                ColumnSpacing = 0,
                ColumnDefinitions = {
                    new ColumnDefinition{ Width = GridLength.Star }
                },
                Children = { connectionStatusLayout }
            };

            var connectionCell = new ViewCell
            {
                Height = 72,
                View = ConnectionStatusGrid,
            };
            SensorTable.Root[0].Add(connectionCell);
        }
        /// <summary>
        /// Same layout again, with the label bound to the view model's MacAddress property as
        /// formatted text.
        /// </summary>
        void AddMacAddressCell()
        {
            var macLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            macLabel.SetBinding(Label.FormattedTextProperty, "MacAddress");

            var macAddressStatusLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                Children = { macLabel },
            };
            Grid.SetColumn(macAddressStatusLayout, 0);

            var macAddressGrid = new Grid
            {
                Padding = new Thickness(16, 8),
                ColumnSpacing = 0,
                ColumnDefinitions = {
                    new ColumnDefinition{ Width = GridLength.Star }
                },
                Children = { macAddressStatusLayout }
            };

            var macCell = new ViewCell
            {
                Height = 72,
                View = macAddressGrid,
            };
            SensorTable.Root[0].Add(macCell);
        }

        /// <summary>
        /// Returning true consumes the hardware back press, so leaving the page is left to
        /// ViewModel.BackButtonPressed.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            ViewModel.BackButtonPressed(this);
            return true;
        }

        private void Handle_Optional_Tapped(object sender, EventArgs e)
        {
            // The command runs first, and IsOptionalSettingsVisible is read afterwards, so the
            // check sees the state the command has just set.
            ViewModel.OpenOptionalSettings.Execute(sender);
            if (ViewModel.IsOptionalSettingsVisible)
            {
                // The Contains check keeps the section from being added twice when it is already
                // shown, as it is from the start for the Sensor overload.
                if (optionalSettingsSection != null && !SensorTable.Root.Contains(optionalSettingsSection))
                {
                    SensorTable.Root.Add(optionalSettingsSection);
                }
            }
            else
            {
                if (optionalSettingsSection != null)
                {
                    SensorTable.Root.Remove(optionalSettingsSection);
                }
            }
        }

        private void Handle_PouringTime_Tapped(object sender, EventArgs e)
        {
            // The picker opens only when the command allows it; CanExecute is asked with null
            // while Execute gets the tapped cell.
            if (ViewModel.PickPouringTimeCommand.CanExecute(null))
            {
                ViewModel.PickPouringTimeCommand.Execute(sender);
            }
        }

        private void Handle_Mix_Tapped(object sender, EventArgs e)
        {
            // Same guard as the pouring time handler, for the mix picker.
            if (ViewModel.PickMixCommand.CanExecute(null))
            {
                ViewModel.PickMixCommand.Execute(sender);
            }
        }

        private void Handle_Threshold_Tapped(object sender, EventArgs e)
        {
            // Same guard again, for the threshold picker.
            if (ViewModel.PickThresholdCommand.CanExecute(null))
            {
                ViewModel.PickThresholdCommand.Execute(sender);
            }
        }

        private void Handle_Photo_Tapped(object sender, EventArgs e)
        {
            // Unlike the picker handlers, the photo action runs without a CanExecute check.
            ViewModel.PhotoAction.Execute(sender);
        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
            // After a create whose data was saved, one more GoBack is requested from the
            // navigation service when this page disappears; edits of an existing sensor and
            // unsaved creates skip it.
            if (ViewModel.OpenPageFor == DetailPageOpenType.Create && ViewModel.IsDataSaved)
            {
                await ServiceLocator.GetService<INavigationService>().GoBack();
            }
        }
    }
}
