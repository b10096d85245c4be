/*
 * Code-behind for a modal page that creates a new project or edits a given one, and mostly handles
 * choosing the project's location. Each constructor builds a router that holds this page and an
 * interactor as its data store, then wraps it in a presenter that also serves as the binding
 * context. A location can come from a typed address search with a suggestion list, from the device
 * position turned into an address, or from a map, which the presenter handles. Each route passes a
 * place ID and/or coordinates to the presenter. Appearing and disappearing start and stop the
 * interactor's form-update watching, so the two stay paired.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Core.DAL.DBModel;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.Messages;
using Core.Utility.Pages;
using Core.Utility.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Maps;
using Application = Xamarin.Forms.Application;
using CollectionView = Xamarin.Forms.CollectionView;
using Entry = Xamarin.Forms.Entry;
using Position = Xamarin.Forms.Maps.Position;

namespace Core.UI.Scene.NewProject
{
    public partial class NewProjectPage : ModalContentPage
    {
        public NewProjectPresenter Presenter { get; private set; }
        
        private PropertyChangedEventHandler PropertyChangedHandler;
    
        /// <summary>
        /// With no data passed in, a fresh router and interactor are built; otherwise the given
        /// object is treated as a router and pointed at this page.
        /// </summary>
        public NewProjectPage(NewProjectDataPassing dataPassing)
        {
            InitializeComponent();

            if (dataPassing != null)
            {
                (dataPassing as NewProjectRouter).ScenePage = this;
            }
            else
            {
                dataPassing = new NewProjectRouter
                {
                    ScenePage = this,
                    DataStore = new NewProjectInteractor()
                };
            }

            Presenter = new NewProjectPresenter(dataPassing);
            BindingContext = Presenter;
            
            On<iOS>().SetUseSafeArea(true);
        }

        /// <summary>
        /// Seeds the interactor with an existing project, so the page opens on that project rather
        /// than an empty form.
        /// </summary>
        public NewProjectPage(Project project)
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            
            NewProjectRouter newProjectRouter = new NewProjectRouter
            {
                ScenePage = this,
                DataStore = new NewProjectInteractor
                {
                    Project = project
                }
            };

            Presenter = new NewProjectPresenter(newProjectRouter);
            BindingContext = Presenter;
        }

        /// <summary>
        /// Suggestions load only when the field has focus and holds more than three characters. For
        /// example, "abcd" queries addresses but "abc" or null text restores the buttons and
        /// coordinates label. While suggestions show, the location buttons and label are hidden so
        /// the list has the space.
        /// </summary>
        private async void OnTextChangeSearchBar(object sender, EventArgs e)
        {
            Entry entry = (Entry) sender;
            if (entry.Text?.Length > 3 && entry.IsFocused)
            {
                SearchResultsForAddress.IsVisible = true;
                projectLocationButtons.IsVisible = false;
                LatLongLabel.IsVisible = false;
                var addresses = await Presenter.Interactor.GetAddresses(entry.Text);
                SearchResultsForAddress.ItemsSource = addresses;
                // An empty result keeps the empty list visible and asks the user to try another
                // way of setting the location.
                if (addresses.Count == 0)
                {
                    Presenter?.DisplayAlert(null,
                        StringService.GetLocalizedString("project_location_suggest_another_method"));
                }
            }
            else
            {
                projectLocationButtons.IsVisible = true;
                SearchResultsForAddress.IsVisible = false;
                LatLongLabel.IsVisible = true;
            }
        }

        /// <summary>
        /// On completion, the first suggestion, if any, becomes the selection and the list closes.
        /// This needs ItemsSource to hold AddressHelper items, as set by the search handler.
        /// </summary>
        private async void OnTextCompleteSearchBar(object sender, EventArgs e)
        {
            if (SearchResultsForAddress.ItemsSource != null)
            {
                var firstAddress = ((IEnumerable<AddressHelper>)SearchResultsForAddress.ItemsSource).FirstOrDefault();
                SearchResultsForAddress.SelectedItem = firstAddress;
            }
            SearchResultsForAddress.IsVisible = false;
            projectLocationButtons.IsVisible = true;
            LatLongLabel.IsVisible = true;
        }
        private async void SelectedSearchResult(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection also raises this event with a null item, which is ignored
            // here.
            if (e.SelectedItem != null)
            {
                var result = (AddressHelper) e.SelectedItem;
                Presenter.SetPlacesID(result.AddressID);
                SearchForAddress.Text = result.AddressString;
                projectLocationButtons.IsVisible = true;
                LatLongLabel.IsVisible = true;
                // Coordinates are looked up from the chosen address string, not from the place ID
                // stored just above.
                LatLongLabel.Text = await Presenter.Interactor.GetLatLong(SearchForAddress.Text);
                SearchResultsForAddress.IsVisible = false;
            }
        }

        /// <summary>
        /// Coordinates are sent to the presenter before the place ID lookup. If that lookup returns
        /// no addresses, indexing the first entry throws and the general catch swallows it, so the
        /// coordinates stay set without a place ID.
        /// </summary>
        private async void ClickUseLocationButton(object sender, EventArgs e)
        {
            try
            {
                var loc = await Geolocation.GetLocationAsync();
                Position position = new Position(loc.Latitude, loc.Longitude);
                IEnumerable<string> addresses = await Geocoder.GetAddressesForPositionFuncAsync(position);
                SearchForAddress.Text = addresses.FirstOrDefault();
                // Rounded to two decimals for display only, e.g. 51.50735 shows as 51.51; the
                // presenter gets the full values.
                LatLongLabel.Text = $"({Math.Round(loc.Latitude, 2)}, {Math.Round(loc.Longitude, 2)})";
                SearchResultsForAddress.IsVisible = false;
                LatLongLabel.IsVisible = true;
                Presenter.SetLatLong(loc.Latitude, loc.Longitude);
                List<AddressHelper> addressId = new List<AddressHelper>();
                addressId = await Presenter.Interactor.GetAddresses(addresses.FirstOrDefault());
                Presenter.SetPlacesID(addressId[0].AddressID);
            }
            catch (FeatureNotSupportedException)
            {
            }
            catch (FeatureNotEnabledException)
            {
                MessagingCenter.Send<object, Message>("NewProjectPage", "message", GetEnableLocationMessage());
                
            }
            catch (PermissionException)
            {
            }
            catch (Exception ex)
            {
            }
        }
        
        /// <summary>
        /// Android gets a MessageUp message whose confirm action opens the location settings. Other
        /// platforms get a Block message with no confirm action.
        /// </summary>
        private Message GetEnableLocationMessage()
        {
            var messageType = MessageType.Block;
            Action<bool> confirm = null;
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                messageType = MessageType.MessageUp;
                confirm = (arg) =>
                {
                    // Open location settings
                    ServiceLocator.GetService<ISettingsService>().OpenLocationSettings();
                };
            }

            return
                new Message
                {
                    Title = StringService.GetLocalizedString("location_not_available_title"),
                    Text = StringService.GetLocalizedString("location_not_available_settings"),
                    Code = 34,
                    Type = messageType,
                    OkText = StringService.GetLocalizedString("all_settings"),
                    ConfirmAction = confirm
                };
        }

        /// <summary>
        /// Returning true stops the default back navigation, so leaving always goes through the
        /// presenter's cancel command.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Presenter.CancelCommand.Execute(this);
            return true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (Presenter != null)
            {
                Presenter.PropertyChanged += PropertyChangedHandler;
            }
            
            // Started on each appearance and undone in OnDisappearing; adding a subscription here
            // without removing it there would stack handlers across visits.
            Presenter.Interactor?.WatchFormUpdate();
            Presenter.Interactor?.CheckDemoAndReadyOnly();
            Presenter.UpdateLatLong();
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
        
        
        private void ClickSelectOnMapButton(object sender, EventArgs e)
        {
            Presenter.SelectOnMap();
        }
        
    }
}
