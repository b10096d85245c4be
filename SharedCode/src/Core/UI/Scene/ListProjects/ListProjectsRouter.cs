/*
 * Builds each next page from a new router that carries the next data store, and shows it from
 * SceneView. Sections, a project's user management, the profile and company registration are
 * pushed, while the project form is pushed modally. The support dialog and general user management
 * go through the app's message center and navigation service instead. SceneView must be set before
 * any push.
 */
using System;
using System.Collections.Generic;
using Core.Authentication.Model;
using Core.UI.Scene.FeedbackForm;
using Core.UI.Scene.ListSections;
using Core.UI.Scene.NewProject;
using Core.UI.Scene.RegisterAccount;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.Messages;
using Core.Utility.Properties;
using Core.Utility.Services;
using SharedCode.UI.Models;
using SharedCode.UI.Scene.EditProfile;
using SharedCode.UI.Scene.ManageUsers;
using Xamarin.Forms;
using ListSectionsPage = SharedCode.UI.Scene.ListSections.ListSectionsPage;
using RegisterAccountPage = SharedCode.UI.Scene.RegisterAccount.RegisterAccountPage;

namespace Core.UI.Scene.ListProjects
{
    /// <summary>
    /// Navigation out of the projects screen; SceneView is the page it pushes from.
    /// </summary>
    public class ListProjectsRouter : ListProjectsRoutingLogic, ListProjectsDataPassing
    {
        public ListProjectsDataStore DataStore { get; set; }
        public ListProjectsPage SceneView { get; set; }

        public void RouteBack()
        {
            // Pops the top page from SceneView's navigation stack.
            SceneView?.Navigation.PopAsync();
        }

        public void RouteToListSections(ListSectionsDataStore nextDataStore)
        {
            var page = new ListSectionsPage(new ListSectionsRouter
            {
                DataStore = nextDataStore
            });
            SceneView.Navigation.PushAsync(page, true);
        }

        /// <summary>
        /// The project form is a modal page with its own navigation bar (Cancel / Done).
        /// </summary>
        public void RouteToNewProject(NewProjectDataStore nextDataStore)
        {
            var page = new NewProjectPage(new NewProjectRouter
            {
                DataStore = nextDataStore
            });
            SceneView.Navigation.PushModalAsync(new NavigationPage(page), true);
        }

        /// <summary>
        /// Asks first, then shows the support contacts with the project named; logged-in users
        /// also get the review entry.
        /// </summary>
        public void DisplaySupportDialog(string projectName, string projectUUID)
        {
            // Sends two messages: the first asks for confirmation, and only its ConfirmAction
            // sends the second, which carries the contact popup.
            MessagingCenter.Send<object, Message>(this, Message.KeyMessage, new Message
            {
                Type = MessageType.Confirm,
                Text = StringService.GetLocalizedString("side_bar_contact_us_confirmation"),
                ConfirmAction = arg =>
                {
                    // The contact details are fixed; the producer name stays empty.
                    var contactDetails = new Dictionary<string, string>
                    {
                        { "phoneNumber", "+15555550100" },
                        { "email", GTConstant.LannelorSupportEmailId },
                        { "producerName", string.Empty }
                    };
                    var menuItems = new List<ImageMenuItem>();
                    // The review entry requires a logged-in, non-guest account.
                    if (!AppProperties.Instance().IsLoggedOut && !Account.Current.IsAnonymous)
                    {
                        menuItems.Add(new ImageMenuItem
                        {
                            Title = StringService.GetLocalizedString("all_review"),
                            IsBorderVisible = true,
                            Command = new Command(() =>
                            {
                                // The flag is set before the form opens, so the form counts as
                                // shown.
                                AppProperties.Instance().IsFeedbackDialogAlreadyShownToUser = true;
                                FeedbackFormRouter.ShowCustomerFeedback();
                            })
                        });
                    }
                    // The content lines carry the project UUID and name, and the popup is anchored
                    // to SceneView.
                    MessagingCenter.Send<object, Message>(this, Message.KeyMessage, new Message
                    {
                        Type = MessageType.ShowContactCustomerServiceProgrammaticallyPopupFromForm,
                        ReferenceContentPage = SceneView,
                        ContactDetails = contactDetails,
                        MessageContent = new List<string>
                        {
                            $"Project UUID: {projectUUID}",
                            $"Project Name: {projectName}"
                        },
                        MenuItems = menuItems
                    });
                }
            });
        }

        public void RouteToManageProjectUsersPage(ManageUsersDataStore nextDataStore)
        {
            var page = new ManageUsersPage(new ManageUsersRouter
            {
                DataStore = nextDataStore
            });
            SceneView.Navigation.PushAsync(page, true);
        }

        public void RouteToEditProfile(EditProfileDataStore nextDataStore)
        {
            var page = new EditProfilePage(new EditProfileRouter
            {
                DataStore = nextDataStore
            });
            SceneView.Navigation.PushAsync(page, true);
        }

        public void RouteToUserManagement()
        {
            // NavigatedFrom is "Master" here and "Project" when the screen is opened from a row
            // menu.
            var interactor = new ManageUsersInteractor
            {
                NavigatedFrom = "Master"
            };
            // Navigates by page name through the registered navigation service and does not use
            // SceneView.
            ServiceLocator.GetService<INavigationService>().NavigateAsync("ManageUsersPage", false, new ManageUsersRouter
            {
                DataStore = interactor
            });
        }

        public void RouteToCreateNewCompany()
        {
            // Each registration starts with a new, empty interactor.
            var page = new RegisterAccountPage(new RegisterAccountRouter
            {
                DataStore = new RegisterAccountInteractor()
            });
            SceneView.Navigation.PushAsync(page, true);
        }
    }
}
