/*
 * Moves the user from the sections page to other pages: back, the section form, a section's
 * sensors list, the request-access profile page, and a support contact prompt. Pages pushed here
 * get a new router whose DataStore is the next scene's store. They go onto SceneView's navigation
 * stack, so SceneView has to be set before those routes are used. The support flow is two
 * MessagingCenter messages: a confirm, and on confirmation a contact popup tied to SceneView.
 */
using System.Collections.Generic;
using Core.Authentication.Model;
using Core.UI.Scene.FeedbackForm;
using Core.UI.Scene.NewSection;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.Messages;
using Core.Utility.Properties;
using Core.Utility.Services;
using SharedCode.UI.Scene.EditProfile;
using SharedCode.UI.Scene.ListSensors;
using Xamarin.Forms;
using ListSectionsPage = SharedCode.UI.Scene.ListSections.ListSectionsPage;
using MainPage = Core.UI.Views.MainPage;

namespace Core.UI.Scene.ListSections
{
    /// <summary>
    /// Navigation out of the sections page.
    /// </summary>
    public class ListSectionsRouter : ListSectionsRoutingLogic, ListSectionsDataPassing
    {
        public ListSectionsDataStore DataStore { get; set; }
        public ListSectionsPage SceneView { get; set; }

        public void RouteBack()
        {
            SceneView?.Navigation.PopAsync();
        }

        /// <summary>
        /// Opens the section form (route "NewSection") as a modal page: for the section to edit, or
        /// for a new section of the project. The form goes on to the section's sensors after
        /// creating one.
        /// </summary>
        public void RouteToNewSection(NewSectionDataStore nextDataStore)
        {
            // An existing section wins over the project. For example, a store with both set opens
            // the form on the section, and one with only a project opens it for a new section of
            // that project. A null store, or one with neither set, does nothing.
            object formTarget = nextDataStore?.Section != null ? (object)nextDataStore.Section : nextDataStore?.Project;
            if (formTarget == null)
            {
                return;
            }
            ServiceLocator.GetService<INavigationService>().NavigateModalAsync("NewSection", formTarget);
        }

        public void DisplaySupportDialog(string sectionName, string sectionUUID)
        {
            MessagingCenter.Send<object, Message>(this, Message.KeyMessage, new Message
            {
                Type = MessageType.Confirm,
                Text = StringService.GetLocalizedString("side_bar_contact_us_confirmation"),
                ConfirmAction = arg =>
                {
                    // The contact details are fixed values plus the support email constant; the
                    // producer name is left empty.
                    var contactDetails = new Dictionary<string, string>
                    {
                        { "phoneNumber", "+15555550100" },
                        { "email", GTConstant.LannelorSupportEmailId },
                        { "producerName", string.Empty }
                    };
                    var menuItems = new List<ImageMenuItem>();
                    // The feedback entry is offered only when the app is not logged out and the
                    // account is not anonymous; otherwise the popup gets an empty menu list.
                    if (!AppProperties.Instance().IsLoggedOut && !Account.Current.IsAnonymous)
                    {
                        menuItems.Add(new ImageMenuItem
                        {
                            Title = StringService.GetLocalizedString("all_review"),
                            IsBorderVisible = true,
                            Command = new Command(() =>
                            {
                                AppProperties.Instance().IsFeedbackDialogAlreadyShownToUser = true;
                                FeedbackFormRouter.ShowCustomerFeedback();
                            })
                        });
                    }
                    // This second message is sent only from the confirm action, so the contact
                    // popup appears only after the user accepts the first prompt.
                    MessagingCenter.Send<object, Message>(this, Message.KeyMessage, new Message
                    {
                        Type = MessageType.ShowContactCustomerServiceProgrammaticallyPopupFromForm,
                        ReferenceContentPage = SceneView,
                        ContactDetails = contactDetails,
                        MessageContent = new List<string>
                        {
                            $"Section UUID: {sectionUUID}",
                            $"Section Name: {sectionName}"
                        },
                        MenuItems = menuItems
                    });
                }
            });
        }

        public void RouteToListSensors(ListSensorsDataStore nextDataStore)
        {
            // The sensors page is built with its own router carrying the next store, the same
            // data-passing shape this scene's presenter reads in its constructor.
            var page = new ListSensorsPage(new ListSensorsRouter
            {
                DataStore = nextDataStore
            });
            // The main page's gestures are switched off before the sensors page is pushed.
            MainPage.mainPage.IsGestureEnabled = false;
            SceneView.Navigation.PushAsync(page, true);
        }

        public void RouteToRequestAccess(EditProfileDataStore nextDataStore)
        {
            var page = new EditProfilePage(new EditProfileRouter
            {
                DataStore = nextDataStore
            });
            SceneView.Navigation.PushAsync(page, true);
        }
    }
}
