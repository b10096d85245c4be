/*
 * Handles navigation away from a sensor-list screen. Each route builds the next page with its own
 * router, gives that router the data store it was passed and pushes the page onto the navigation
 * of SceneView, which must be set before any route runs. Several routes first clear this router's
 * BLE manager field, and some turn off the main page's gestures. The support dialog sends a
 * confirm message through MessagingCenter, and its action sends a second message with contact
 * details and menu items. RouteBack and the review menu item share the feedback-shown flag in
 * AppProperties, and RouteBack shows the feedback form only while that flag is unset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Authentication.Model;
using Core.BLE;
using Core.Utility.Custom;
using Core.UI.Scene.FeedbackForm;
using Core.Utility.Messages;
using Core.Utility.Services;
using Core.Utility;
using Core.Utility.Properties;
using SharedCode.UI.Scene.NewGradient;
using SharedCode.UI.Scene.NewSensor;
using SharedCode.UI.Scene.DisplayGradientGraph;
using SharedCode.UI.Scene.ScanBLESensors;
using SharedCode.UI.Scene.ListSCMixes;
using Core.UI.Scene.ListSRMixes;
using Core.UI.Scene.ListUnifiedMixes;
using Core.UI.Scene.RegisterAccount;
using SharedCode.UI.Scene.ScanQRCode;
using SharedCode.UI.Scene.ViewSensorData;
using SharedCode.UI.Scene.EditProfile;
using SharedCode.UI.Scene.ListThresholds;
using IRouter = SharedCode.UI.Models.IRouter;
using ListSRMixesPage = SharedCode.UI.Scene.ListSRMixes.ListSRMixesPage;
using ListUnifiedMixesPage = SharedCode.UI.Scene.ListUnifiedMixes.ListUnifiedMixesPage;
using NewSensorRouter = SharedCode.UI.Scene.NewSensor.NewSensorRouter;
using RegisterAccountInteractor = Core.UI.Scene.RegisterAccount.RegisterAccountInteractor;
using RegisterAccountPage = SharedCode.UI.Scene.RegisterAccount.RegisterAccountPage;
using RegisterAccountRouter = Core.UI.Scene.RegisterAccount.RegisterAccountRouter;
using SR3SwipeViewTutorials = SharedCode.UI.Scene.SR3Tutorials.SR3SwipeViewTutorials;
using NewSensorTutorialsRouter = Core.UI.Scene.SR3Tutorials.NewSensorTutorialsRouter;
using MainPage = Core.UI.Views.MainPage;
using Core.UI.Scene.SR3Tutorials;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.ListSensors
{
    public class ListSensorsRouter : ListSensorsRoutingLogic, IRouter, ListSensorsDataPassing
    {
        /// <summary>
        /// Holds the singleton reference taken when the router is created. Routes that set it to
        /// null only drop this router's field and leave the shared instance returned by Instance()
        /// as it is.
        /// </summary>
        private GTBLEManager gtBLEManagerInstance = GTBLEManager.Instance();
        /// <summary>
        /// Set by whoever creates this router. Routes read their data from the stores passed to
        /// them, not from this property.
        /// </summary>
        public ListSensorsDataStore DataStore { get; set; }
        /// <summary>
        /// Every route calls Navigation on this page, so it must be assigned before any route runs,
        /// or a NullReferenceException is thrown.
        /// </summary>
        public Page SceneView { get; set; }
        /// <summary>
        /// Runs in two steps: the confirm message carries an action, and the contact popup message
        /// is only sent when the message handler invokes that action.
        /// </summary>
        public void DisplaySupportDialog(string sensorName, string sensorUUID)
        {
            //Message for requesting customer support
            MessagingCenter.Send<Object, Message>(this, "message", new Message
            {
                Type = MessageType.Confirm,
                Text = StringService.GetLocalizedString("side_bar_contact_us_confirmation"),
                ConfirmAction = new Action<bool>((arg) =>
                {
                    // The contact values are fixed here, and the producer name is always empty.
                    var phoneNumber = "+15555550100";
                    var email = "support@vendor.example";
                    var producerName = string.Empty;

                    // Dictionary.Add throws on a duplicate key, so each of the three keys must
                    // stay distinct.
                    var contactDetails = new Dictionary<string, string>();
                    contactDetails.Add("phoneNumber", phoneNumber); 
                    contactDetails.Add("email", email);
                    contactDetails.Add("producerName", producerName);

                    List<ImageMenuItem> imageMenuItems = new List<ImageMenuItem>();
                    // The review item is offered only to users who are not logged out and not
                    // anonymous. Otherwise the popup receives an empty list, not null.
                    if (!AppProperties.Instance().IsLoggedOut && !Account.Current.IsAnonymous)
                    {
                        var reviewMenuItem = new ImageMenuItem
                        {
                            Title = StringService.GetLocalizedString("all_review"),
                            IsBorderVisible = true,
                            Command = new Command(() =>
                            {
                                // Setting the flag here means a later RouteBack won't show the
                                // feedback form a second time.
                                AppProperties.Instance().IsFeedbackDialogAlreadyShownToUser = true;
                                FeedbackFormRouter.ShowCustomerFeedback();
                            })
                        };
                        imageMenuItems.Add(reviewMenuItem);
                    }

                    // ReferenceContentPage takes ContextPage, which is set separately from
                    // SceneView and can still be null if the caller never assigned it.
                    MessagingCenter.Send<Object, Message>(this, "message", new Message
                    {
                        Type = MessageType.ShowContactCustomerServiceProgrammaticallyPopupFromForm,
                        ReferenceContentPage = ContextPage,
                        ContactDetails = contactDetails,
                        MenuItems = imageMenuItems
                    });
                })
            });
        }
        public ContentPage ContextPage { get; set; }
        public void RouteBack()
        {
            // The count test is strict. With 11 downloaded sensors and the flag unset, the form is
            // shown and the flag is set. With exactly 10, nothing is shown.
            if (AppProperties.Instance().NumDownloadedSensors > 10 && !AppProperties.Instance().IsFeedbackDialogAlreadyShownToUser)
            {
                FeedbackFormRouter.ShowCustomerFeedback();
                AppProperties.Instance().IsFeedbackDialogAlreadyShownToUser = true;
            }

            // The pop is not awaited and happens whether or not the feedback form was shown.
            SceneView.Navigation.PopAsync();
        }
        public void RouteToBLEScan(ScanBLESensorsDataStore nextDataStore)
        {
            if (gtBLEManagerInstance != null)
                gtBLEManagerInstance = null;
            // The new router gets the caller's data store. This router keeps none of that state
            // after the push.
            var destinationPage = new ScanBLESensorsPage(
                new ScanBLESensorsRouter
                {
                    DataStore = nextDataStore
                });
            SceneView.Navigation.PushAsync(destinationPage, true);
        }

        public void RouteToNewSensor(NewSensorDataStore nextDataStore)
        {
            if (gtBLEManagerInstance != null)
                gtBLEManagerInstance = null;
            var page1 = new NewSensorPage(new NewSensorRouter
            {
                DataStore = nextDataStore
            });
            // The new-sensor page is shown modally inside its own NavigationPage, so pages pushed
            // from it go on that inner stack rather than on SceneView's stack.
            SceneView.Navigation.PushModalAsync(new NavigationPage(page1), true);
        }
        public void RouteToGradientGraphPage(DisplayGradientGraphDataStore displayGradientGraphDataStore)
        {
            var destinationPage = new DisplayGradientGraphPage(new DisplayGradientGraphRouter
            {
                DataStore = displayGradientGraphDataStore
            });
            SceneView.Navigation.PushAsync(destinationPage, true);
        }
        public void RouteToNewSensorTutorialAsync(TutorialsDataStore nextDataStore)
        {
            if (gtBLEManagerInstance != null)
                gtBLEManagerInstance = null;
            // Page creation and the push are queued for the main thread. The method returns before
            // the tutorial is shown and gives the caller nothing to await.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => 
            {
                var tutorialView = new SR3SwipeViewTutorials(new NewSensorTutorialsRouter
                {
                    DataStore = nextDataStore
                });
                // Edge gestures on the main page are turned off while the tutorial is open.
                // Nothing in this class turns them back on.
                MainPage.mainPage.IsGestureEnabled = false;
                SceneView.Navigation.PushAsync(tutorialView, true);
            });
        }
        public void RouteToQRCodeScan(ScanQRCodeDataStore nextDataStore)
        {
            if (gtBLEManagerInstance != null)
                gtBLEManagerInstance = null;
            var destinationPage = new ScanQRCodePage(new ScanQRCodeRouter
            {
                DataStore = nextDataStore
            });
            SceneView.Navigation.PushAsync(destinationPage, true);
        }
        public void RouteToViewSensorData(ViewSensorDataDataStore dataStore)
        {
            if (gtBLEManagerInstance != null)
                gtBLEManagerInstance = null;
            var destinationPage = new ViewSensorDataPage(new ViewSensorDataRouter
            {
                DataStore = dataStore
            });
            MainPage.mainPage.IsGestureEnabled = false;
            SceneView.Navigation.PushAsync(destinationPage, true);
        }
        public void RouteToThresholdList(ListThresholdsDataStore nextDataStore)
        {
            //destination
            ListThresholdsDataPassing dataPassing = new ListThresholdsRouter(){ DataStore = nextDataStore };
            // The destination page is built from the data-passing interface. The router instance
            // inside it carries the store.
            var listThresholdsPage = new ListThresholdsPage(dataPassing);
            SceneView.Navigation.PushAsync(listThresholdsPage, true);
        }

        public void RouteToSRMixes(ListSRMixesDataStore nextDataStore)
        {
            //destination
            ListSRMixesDataPassing dataPassing = new ListSRMixesRouter() { DataStore = nextDataStore };
            var listThresholdsPage = new ListSRMixesPage(dataPassing);
            SceneView.Navigation.PushAsync(listThresholdsPage, true);
        }
        public void RouteToSCMixes(ListSCMixesDataStore nextDataStore)
        {
            //destination
            ListSCMixesDataPassing dataPassing = new ListSCMixesRouter() { DataStore = nextDataStore };
            var listThresholdsPage = new ListSCMixesPage(dataPassing);
            SceneView.Navigation.PushAsync(listThresholdsPage, true);
        }
        public void RouteToUnifiedMixes(ListUnifiedMixesDataStore nextDataStore)
        {
            //destination
            ListUnifiedMixesDataPassing dataPassing = new ListUnifiedMixesRouter() { DataStore = nextDataStore };
            var listThresholdsPage = new ListUnifiedMixesPage(dataPassing);
            SceneView.Navigation.PushAsync(listThresholdsPage, true);
        }
        public void RouteBackToGradient(NewGradientDataStore nextDataStore)
        {
            var routingPage = new NewGradientPage(new NewGradientRouter
            {
                DataStore = nextDataStore
            });
            // Pushed without animation so that the stack can be rewritten straight after.
            SceneView.Navigation.PushAsync(routingPage, false);
            // After the push, the new page is at Count - 1, and the four pages under it are read
            // by index. The expected order is list, sensor data, thresholds, graph. A stack with
            // fewer than five pages throws ArgumentOutOfRangeException.
            var ListSensorsPage = SceneView.Navigation.NavigationStack[SceneView.Navigation.NavigationStack.Count - 5];
            var ViewSensorDataPage = SceneView.Navigation.NavigationStack[SceneView.Navigation.NavigationStack.Count - 4];
            var ListThresholdsPage = SceneView.Navigation.NavigationStack[SceneView.Navigation.NavigationStack.Count - 3];
            var DisplayGradientGraphPage = SceneView.Navigation.NavigationStack[SceneView.Navigation.NavigationStack.Count - 2];
            // All four references are read before any removal, because each RemovePage lowers
            // Count and would move the indexes. For example, a stack of Root, List, Data,
            // Thresholds and Graph becomes six pages after the push, and removing the pages at
            // indexes 1 to 4 leaves Root and NewGradient.
            SceneView.Navigation.RemovePage(ListSensorsPage); //remove from list
            SceneView.Navigation.RemovePage(ViewSensorDataPage); //remove from list
            SceneView.Navigation.RemovePage(ListThresholdsPage); //remove from list
            SceneView.Navigation.RemovePage(DisplayGradientGraphPage); //remove from list
        }
        public void RouteFromSensorToGradient(NewGradientDataStore nextDataStore)
        {
            var routingPage = new NewGradientPage(new NewGradientRouter
            {
                DataStore = nextDataStore
            });
            // Same destination as RouteBackToGradient, but the earlier pages stay on the stack.
            SceneView.Navigation.PushAsync(routingPage, false);
        }
        public void RouteToRequestAccess(EditProfileDataStore nextDataStore)
        {
            var routingPage = new EditProfilePage(new EditProfileRouter
            {
                DataStore = nextDataStore
            });
            SceneView.Navigation.PushAsync(routingPage, true);
        }
        /// <summary>
        /// Creates a new instance of this router type for the next list page, with its own BLE
        /// field. The interactor passed in serves as the data store.
        /// </summary>
        public void RouteToListSensors(ListSensorsInteractor nextDataStore)
        {
            //destination
            var page = new ListSensorsPage(new ListSensorsRouter
            {
                DataStore = nextDataStore
            });
            // Gestures are turned off before the push, as in RouteToViewSensorData.
            MainPage.mainPage.IsGestureEnabled = false;
            SceneView.Navigation.PushAsync(page, true);
        }

        public void RouteToCreateNewCompany()
        {
            // The account page starts with a fresh interactor, so no data from the sensor list is
            // carried over.
            var routingPage = new RegisterAccountPage(new RegisterAccountRouter
            {
                DataStore = new RegisterAccountInteractor()
            });
            SceneView.Navigation.PushAsync(routingPage, true);
        }
    }
}
