/*
 * Backs the app's slide-out side menu: it holds the signed-in user's header details, the login and
 * logout commands, and the list of menu entries that the view binds to. The constructor first
 * reads Account.Current into LoggedInAccount, then fills the header, then builds the menu, because
 * both later steps read that account. Logout clears session flags, stops background BLE and hub
 * work, and starts the cloud logout for the current app type. It then resets the header and
 * rebuilds the menu. Most menu entries pair a data-store interactor with a router and push the
 * resulting page, either directly or through INavigationService.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Core.Authentication.Model;
using Core.UI.Scene.ArchivedProjects;
using Core.UI.Scene.FeedbackForm;
using Core.UI.Scene.ListProjects;
using Core.UI.Scene.ListSRMixes;
using Core.UI.Scene.ListUnifiedMixes;
using Core.UI.SyncTasks;
using Core.UI.Views;

using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.DialogUtil;
using Core.Utility.Messages;
using Core.Utility.Properties;
using Core.Utility.Services;

using SharedCode.UI.Models;
using SharedCode.UI.Scene.BuySensor;
using SharedCode.UI.Scene.CompanySelection;
using SharedCode.UI.Scene.ListGradients;
using SharedCode.UI.Scene.ListSRMixes;
using SharedCode.UI.Scene.ListThresholds;
using SharedCode.UI.Scene.ListUnifiedMixes;
using SharedCode.UI.Scene.LoginAccount;
using SharedCode.UI.Scene.ManageUsers;
using SharedCode.UI.Scene.MyProfile;
using SharedCode.UI.Scene.Settings;

using Xamarin.Essentials;
using Xamarin.Forms;

namespace Core.UI.ViewModels
{
    public class MasterPageViewModel : AuthorizedViewModelBase
    {
        #region Constructor
        /// <summary>
        /// Contact details placed in the dictionary that the Contact Us dialog receives;
        /// producername stays empty because nothing in this class assigns it.
        /// </summary>
        private string phonenumber = "+15555550100", email = "support@vendor.example", producername = string.Empty;
        /// <summary>
        /// The steps run in this order for a reason: SetUpLogin sets LoggedInAccount, which
        /// SetUpLogout and LoadSideMenuItems both read, so calling either of them first would see
        /// no account.
        /// </summary>
        public MasterPageViewModel(Page page) : base(page)
        {
            // A stored sensor type of SmartRockSensor is replaced with SmartCompactor2 each time
            // this view model is built; every other stored value is left as it is.
            if (AppProperties.Instance().SensorType == SensorModel.SmartRockSensor)
            {
                AppProperties.Instance().SensorType = SensorModel.SmartCompactor2;
            }

            AppBackgroundColor = ThemeManager.Current.LannelorBackgroundColor;
            // Setting this to false also sets IsLoginLogoutAvailable to true through the setter
            // below.
            IsSubTitleAvailable = false;
            SetUpLogin();
            SetUpLogout();

            TextColor = ThemeManager.Current.NavToolBarTextColor;

            LoadSideMenuItems();
        }

        /// <summary>
        /// Bound list of side-menu entries. LoadSideMenuItems clears it and refills it in place, so
        /// any binding that already holds this collection sees the changes.
        /// </summary>
        private ObservableCollection<TextMenuItem> _allItems = new ObservableCollection<TextMenuItem>();
        public ObservableCollection<TextMenuItem> AllItems
        {
            get { return _allItems; }
            set
            {
                _allItems = value;
                OnPropertyChanged("AllItems");
            }
        }

        /// <summary>
        /// Plain auto-properties with no change notification, so a binding only picks up values
        /// that were set before it first read them.
        /// </summary>
        public string SidebarTitle { get; set; }
        public string SidebarSubTitle { get; set; }

        private bool _isSubTitleAvailable;
        public bool IsSubTitleAvailable
        {
            get { return _isSubTitleAvailable; }
            set
            {
                _isSubTitleAvailable = value;
                // Keeps IsLoginLogoutAvailable the inverse of this flag. That property raises no
                // notification of its own, so it only reaches the view together with this change.
                IsLoginLogoutAvailable = !IsSubTitleAvailable;
                OnPropertyChanged(nameof(IsSubTitleAvailable));
            }
        }

        /// <summary>
        /// Only ever set from the IsSubTitleAvailable setter in this class.
        /// </summary>
        public bool IsLoginLogoutAvailable { get; set; }

        private Color _appBackgroundColor;

        public Color AppBackgroundColor
        {
            get { return _appBackgroundColor; }
            set
            {
                _appBackgroundColor = value;
                OnPropertyChanged(nameof(AppBackgroundColor));
            }
        }


        private ICommand _loginCommand = null;
        public ICommand LoginCommand
        {
            get { return _loginCommand; }
            set
            {
                _loginCommand = value;
                OnPropertyChanged(nameof(LoginCommand));
            }
        }

        private ICommand _openProfilePageCommand = null;
        public ICommand OpenProfilePageCommand
        {
            get { return _openProfilePageCommand; }
            set
            {
                _openProfilePageCommand = value;
                OnPropertyChanged(nameof(OpenProfilePageCommand));
            }
        }

        private string _username;
        public string UserName
        {
            get { return _username; }
            set
            {
                _username = value;
                OnPropertyChanged(nameof(UserName));
            }
        }


        private string _companyName;
        public string CompanyName
        {
            get { return _companyName; }
            set
            {
                _companyName = value;
                OnPropertyChanged(nameof(CompanyName));
            }
        }

        private string _userRole;
        public string UserRole
        {
            get { return _userRole; }
            set
            {
                _userRole = value;
                OnPropertyChanged(nameof(UserRole));
            }
        }


        private ICommand _logoutCommand = null;
        /// <summary>
        /// Stays null until SetUpLogout finds a logged-in account, so a logout control bound to it
        /// does nothing before then.
        /// </summary>
        public ICommand LogoutCommand
        {
            get { return _logoutCommand; }
            set
            {
                _logoutCommand = value;
                OnPropertyChanged(nameof(LogoutCommand));
            }
        }

        private bool _isLogoutVisible;
        public bool IsLogoutVisible
        {
            get { return _isLogoutVisible; }
            set
            {
                _isLogoutVisible = value;
                OnPropertyChanged(nameof(IsLogoutVisible));
                // Every assignment here also sets IsLoginVisible to the opposite value, so the
                // login and logout controls never both show when set through this property.
                IsLoginVisible = !IsLogoutVisible;
            }
        }

        private bool _isLoginVisible;
        public bool IsLoginVisible
        {
            get { return _isLoginVisible; }
            set
            {
                _isLoginVisible = value;
                OnPropertyChanged(nameof(IsLoginVisible));
            }
        }

        private ImageSource _profileLogo;
        public ImageSource ProfileLogo
        {
            get { return _profileLogo; }
            set
            {
                _profileLogo = value;
                OnPropertyChanged(nameof(ProfileLogo));
            }
        }
        #endregion
        #region Logic
        /// <summary>
        /// Puts the header in its logged-out state: default icon, logout hidden and therefore login
        /// shown. It also takes a snapshot of Account.Current that the rest of the class reads.
        /// </summary>
        private void SetUpLogin()
        {
            ProfileLogo = "profileicon.png";
            IsLogoutVisible = false;
            LoginCommand = new Command(async () =>
              {
                  Login();
              });
            // LoggedInAccount is read later by SetUpLogout and LoadSideMenuItems, so this
            // assignment must come before either of them runs.
            LoggedInAccount = Account.Current;

        }

        private void Login()
        {
            // When the root page is the MainPage, the side menu is toggled before the login page
            // opens.
            if (ServiceLocator.GetService<INavigationService>().GetRootPage() is MainPage)
            {
                ((MainPage)ServiceLocator.GetService<INavigationService>().GetRootPage()).OnToggleRequest();
            }

            LoginAccountPage.Navigate();
        }

        public void SetUpLogout()
        {
            // The header shows user details only when there is an account, it has a user name and
            // its SmartRockLoggedIn flag is set; otherwise the logged-out state from SetUpLogin
            // stays in place.
            if (LoggedInAccount != null && LoggedInAccount.UserName != null && LoggedInAccount.SmartRockLoggedIn)
            {
                IsLogoutVisible = true;
                // Falls back to the account user name when either name part is empty. For example,
                // FirstName "Ana" with an empty LastName shows the user name, while "Ana" plus
                // "Lee" shows "Ana Lee".
                if (string.IsNullOrEmpty(LoggedInAccount.FirstName) || string.IsNullOrEmpty(LoggedInAccount.LastName))
                {
                    UserName = LoggedInAccount.UserName;
                }
                else
                {
                    UserName = LoggedInAccount.FirstName + " " + LoggedInAccount.LastName;
                }
                CompanyName = LoggedInAccount.CompanyName;
                UserRole = LoggedInAccount.Role;

                ProfileLogo = LoggedInAccount.GetAvatarImageSource();
                // The logout and profile commands are only created here, so both stay null for a
                // view model built without a logged-in account.
                LogoutCommand = new Command(async () =>
                  {
                      Logout();
                  });
                OpenProfilePageCommand = new Command(async () =>
                  {
                      OpenProfilePage();
                  });
            }
        }

        private void Logout()
        {
            // These flags are set first, so that OpenProfilePage and the Contact Us dialog treat
            // the session as logged out from this point on.
            AppProperties.Instance().IsLoginShow = true;
            AppProperties.Instance().IsLoggedOut = true;

            // Background BLE scan/download work and hub sync are stopped before the cloud logout
            // starts.
            BLEScanningDownloadingTaskManager.CancelAll();
            SyncHubTaskManager.StopAll();

            // Turns off the hub setting that was enabled for the session.
            AppProperties.Instance().IsSmartHubEnabled = false;

            MessagingCenter.Send<object, Core.Utility.Messages.Message>(this, "message", new Core.Utility.Messages.Message
            {
                Type = MessageType.ToastMessage,
                Text = StringService.GetLocalizedString("logout_success")
            });


            // Picks the cloud logout call for the running app type. The returned task is not
            // awaited, so the UI reset below runs at once, and any app type other than the two
            // listed skips the cloud call.
            switch (GlobalValues.App)
            {
                case AppType.SmartRock:
                    ServiceLocator.GetService<Core.Authentication.CloudAuthenticationServices.ICloudAuthenticationServiceManager>().LogoutSmartRockAsync();
                    break;
                case AppType.SmartConcrete:
                    ServiceLocator.GetService<Core.Authentication.CloudAuthenticationServices.ICloudAuthenticationServiceManager>().LogoutSmartSmartConcreteAsync();
                    break;
            }

            // Restores the logged-out header; through its setter, IsLogoutVisible = false also
            // shows the login control.
            IsLogoutVisible = false;
            ProfileLogo = "profileicon.png";
            // The menu is rebuilt so that role- and grant-dependent entries reflect the new state.
            LoadSideMenuItems();
            // This is a direct cast, so the current detail page must be a ListProjectsPage or it
            // throws InvalidCastException.
            ListProjectsPage myPage = (ListProjectsPage)MainPage.DetailPage;
            myPage.ShowSubTitle = false;
            myPage.SetControlTemplate();
            // Device information sync and periodic cloud sync are started again after the session
            // ends.
            SyncDeviceInfoTaskManager.SyncDeviceInformation();
            SyncCloudTaskManager.InitialPeriodicSync();
        }

        private void OpenProfilePage()
        {
            // Does nothing once IsLoggedOut is set, even if the command is still bound.
            if (!AppProperties.Instance().IsLoggedOut)
            {
                // Closes the side menu, then builds the profile scene by giving the interactor to
                // the router as its data store.
                MainPage.mainPage.OnToggleRequest();
                MyProfileDataStore interactor = new MyProfileInteractor();
                MyProfileDataPassing router = new MyProfileRouter()
                {
                    DataStore = interactor
                };
                ContextPage.Navigation.PushAsync(new MyProfile(router));
            }
        }

        /// <summary>
        /// Rebuilds the whole menu in a fixed display order. Entries are chosen by account type,
        /// role, grants, app type, device platform and model.
        /// </summary>
        internal void LoadSideMenuItems()
        {
            // Clearing first stops entries from being duplicated when this runs again, for example
            // after Logout.
            AllItems.Clear();
            SidebarTitle = StringService.GetLocalizedString("all_app_name_smartrock");

            // The company entry is left out for WakeEnaction accounts.
            if (LoggedInAccount.AccountType != AccountType.WakeEnaction)
            {
                AllItems.Add(new TextMenuItem
                {
                    Title = StringService.GetLocalizedString("all_company"),
                    IsBorderVisible = true,
                    Command = new Command(() => { OpenCompanySelection(); })
                });
            }

            AllItems.Add(new TextMenuItem
            {
                Title = StringService.GetLocalizedString("side_bar_find_sensors"),
                IsBorderVisible = true,
                Command = new Command(() => OpenScanning())
            });

            // Archived projects are shown when there is no account or when the account has
            // ArchiveProjectGranted.
            if (LoggedInAccount == null || LoggedInAccount.ArchiveProjectGranted)

            {
                AllItems.Add(new TextMenuItem
                {
                    Title = StringService.GetLocalizedString("all_archived_project"),
                    IsBorderVisible = true,
                    Command = new Command(() => OpenArchivedProjects())
                });
            }

            // The mix, gradient and threshold entries are left out when the app type is
            // SmartCompactor. The mix label depends on whether the app is SmartRock.
            if (GlobalValues.App != AppType.SmartCompactor)
            {
                AllItems.Add(new TextMenuItem
                {
                    Title = GlobalValues.App == AppType.SmartRock ? StringService.GetLocalizedString("side_bar_mix") : StringService.GetLocalizedString("side_bar_sc_mix"),
                    IsBorderVisible = true,
                    Command = new Command(() => OpenMixPage())
                });

                // The gradient entry also depends on the IsGradientEnabled app setting.
                if (AppProperties.Instance().IsGradientEnabled)
                {
                    AllItems.Add(new TextMenuItem
                    {
                        Title = StringService.GetLocalizedString("gradient_analysis_text"),
                        IsBorderVisible = true,
                        Command = new Command(() => OpenGradientAnalysis())
                    });
                }

                AllItems.Add(new TextMenuItem
                {
                    Title = StringService.GetLocalizedString("side_bar_parameterthreshold"),
                    IsBorderVisible = true,
                    Command = new Command(() => OpenThresholdPage())
                });
            }

            // The change-producer entry only appears for the SmartConcrete app type.
            if (GlobalValues.App == AppType.SmartConcrete)
            {
                AllItems.Add(new TextMenuItem
                {
                    Title = StringService.GetLocalizedString("side_bar_changeproducer"),
                    IsBorderVisible = true,
                    Command = new Command(() => ChangeProducer())
                });
            }

            // Exact, case-sensitive role strings: only "owner" or "admin" get user management, so
            // a role such as "Admin" would not.
            if ((Account.Current.Role == "owner" || Account.Current.Role == "admin"))
            {
                AllItems.Add(new TextMenuItem
                {
                    Title = StringService.GetLocalizedString("all_manage_users"),
                    IsBorderVisible = true,
                    Command = new Command(() => OpenManageUsers())
                });
            }

            AllItems.Add(new TextMenuItem
            {
                Title = StringService.GetLocalizedString("all_settings"),
                IsBorderVisible = true,
                Command = new Command(() => OpenSettings())
            });

            // Transfer needs an account type other than WakeEnaction and AreCompaniesAdminOwner
            // set on Account.Current.
            if (LoggedInAccount.AccountType != AccountType.WakeEnaction && Account.Current.AreCompaniesAdminOwner)
            {
                AllItems.Add(new TextMenuItem
                {
                    Title = StringService.GetLocalizedString("transfer_projects_text"),
                    IsBorderVisible = true,
                    Command = new Command(() => OpenTransferProjects())
                });
            }

            // The hub entry needs all of these: the hub grant, the Android runtime platform, and a
            // device model that matches one in GTConstant.HubSupportedModel, compared without
            // regard to case.
            if (Account.Current.IsHubGranted && Device.RuntimePlatform.Equals("Android"))
            {
                if (GTConstant.HubSupportedModel.Any(s => DeviceManager.GetModel().Equals(s, StringComparison.OrdinalIgnoreCase)))
                {
                    AllItems.Add(new TextMenuItem
                    {
                        Title = "SmartHub",
                        Value = " ",
                        IsBorderVisible = true,
                        IsImageVisible = false,
                        Command = new Command(() => { ServiceLocator.GetService<INavigationService>().NavigateModalAsync("SmartHub"); })
                    });
                }
            }


            AllItems.Add(new TextMenuItem
            {
                Title = StringService.GetLocalizedString("referral_title"),
                IsBorderVisible = true,
                Command = new Command(() => ShowReferralDialog())
            });
            AllItems.Add(new TextMenuItem
            {
                Title = StringService.GetLocalizedString("all_help"),
                IsBorderVisible = true,
                Command = new Command(() => OpenHelp())
            });

            AllItems.Add(new TextMenuItem
            {
                Title = StringService.GetLocalizedString("all_contact_us"),
                IsBorderVisible = true,
                Command = new Command(() => OpenContactUsDialog())
            });

            // Ordering sensors is offered in the SmartRock app, to owners, to admins and to
            // WakeEnaction accounts.
            if (GlobalValues.App == AppType.SmartRock)
            {
                if ((Account.Current.Role == "owner" || Account.Current.Role == "admin" || LoggedInAccount.AccountType == AccountType.WakeEnaction))
                {
                    AllItems.Add(new TextMenuItem
                    {
                        Title = StringService.GetLocalizedString("order_sensors_text"),
                        IsBorderVisible = true,
                        Command = new Command(() => OpenBuySensorPage())
                    });

                }
            }

            // About is always the last entry, and its value column shows the app version.
            AllItems.Add(new TextMenuItem
            {
                Title = StringService.GetLocalizedString("all_about"),
                Value = ServiceLocator.GetService<IAppInfo>().AppVersion,
                IsBorderVisible = true,
                Command = new Command(() => OpenAboutPage())
            });


            // Clear and Add already raise collection events; this extra notification makes
            // bindings to the AllItems property itself read it again.
            OnPropertyChanged(nameof(AllItems));
        }

        private void OpenAboutPage()
        {
            ServiceLocator.GetService<INavigationService>().NavigateAsync("About");
        }

        private void OpenArchivedProjects()
        {
            ArchivedProjectsDataStore archivedProjectsInteractor = new ArchivedProjectsInteractor();

            ArchivedProjectsDataPassing router = new ArchivedProjectsRouter();
            // Pushed on the current page's navigation stack without animation; the second argument
            // to PushAsync turns off the transition.
            ContextPage.Navigation.PushAsync(new SharedCode.UI.Scene.ArchivedProjects.ArchivedProjectsPage(router), false);
        }

        private void OpenTransferProjects()
        {
            ServiceLocator.GetService<INavigationService>().PushAsyncAsRoot("Migration");
        }

        private void OpenCompanySelection()
        {
            // NavigatedFrom = "Master" tells the company selection scene that it was opened from
            // this side menu.
            CompanySelectionDataStore interactor = new CompanySelectionInteractor
            {
                NavigatedFrom = "Master"
            };

            CompanySelectionDataPassing router = new CompanySelectionRouter()
            {
                DataStore = interactor
            };
            ServiceLocator.GetService<INavigationService>().NavigateAsync("CompanySelectionPage", false, router);
        }

        private void OpenBuySensorPage()
        {
            BuySensorDataStore interactor = new BuySensorInteractor();

            BuySensorDataPassing router = new BuySensorRouter()
            {
                DataStore = interactor
            };
            ServiceLocator.GetService<INavigationService>().NavigateAsync("BuySensorPage", false, router);
        }

        private void OpenManageUsers()
        {
            DiagnosticTool.LogEvent(nameof(MasterPageViewModel), "Side Menu -> User Management");

            // As with company selection, the interactor is marked as opened from the side menu
            // before it is given to the router.
            ManageUsersDataStore interactor = new ManageUsersInteractor()
            {
                NavigatedFrom = "Master"
            };

            ManageUsersDataPassing router = new ManageUsersRouter()
            {
                DataStore = interactor
            };
            ServiceLocator.GetService<INavigationService>().NavigateAsync("ManageUsersPage", false, router);
        }

        private void OpenGradientAnalysis()
        {
            ListGradientsDataStore interactor = new ListGradientsInteractor();

            ListGradientsDataPassing router = new ListGradientsRouter()
            {
                DataStore = interactor
            };
            ContextPage.Navigation.PushAsync(new ListGradientsPage(router), false);
        }

        private void OpenThresholdPage()
        {
            // OpenType.List opens the thresholds scene in its plain list mode.
            ListThresholdsDataStore interactor = new ListThresholdsInteractor()
            {
                OpenFor = OpenType.List
            };

            ListThresholdsDataPassing router = new ListThresholdsRouter()
            {
                DataStore = interactor
            };
            ContextPage.Navigation.PushAsync(new ListThresholdsPage(router), false);
        }

        private void OpenMixPage()
        {

            // The mix scene is chosen by the current company type, not by the app type:
            // SmartConcrete companies get the unified mix list and all others get the SR mix list.
            // Both open in List mode.
            if (Account.Current.Type == PlatformCompanyType.SmartConcrete)
            {
                ListUnifiedMixesDataStore interactor = new ListUnifiedMixesInteractor()
                {
                    OpenFor = OpenType.List
                };
                ListUnifiedMixesDataPassing router = new ListUnifiedMixesRouter()
                {
                    DataStore = interactor
                };
                ContextPage.Navigation.PushAsync(new ListUnifiedMixesPage(router), false);
            }
            else
            {
                ListSRMixesDataStore interactor = new ListSRMixesInteractor()
                {
                    OpenFor = OpenType.List
                };
                ListSRMixesDataPassing router = new ListSRMixesRouter()
                {
                    DataStore = interactor
                };
                ContextPage.Navigation.PushAsync(new ListSRMixesPage(router), false);
            }
        }

        private void ChangeProducer()
        {
        }

        private void OpenSettings()
        {
            ServiceLocator.GetService<INavigationService>().NavigateAsync("Settings");
        }

        private void OpenScanning()
        {
            DiagnosticTool.LogEvent(nameof(MasterPageViewModel), "Side Menu -> Find Sensors Near Me");
            // section is set to null, so the scan starts with no section attached.
            SharedCode.UI.Scene.ScanBLESensors.ScanBLESensorsInteractor interactor = new SharedCode.UI.Scene.ScanBLESensors.ScanBLESensorsInteractor
            {
                section = null
            };

            var scanBLESensorsPage = new SharedCode.UI.Scene.ScanBLESensors.ScanBLESensorsPage(
                new SharedCode.UI.Scene.ScanBLESensors.ScanBLESensorsRouter
                {
                    DataStore = interactor
                });
            ContextPage.Navigation.PushAsync(scanBLESensorsPage, false);
        }

        private void OpenHelp()
        {
            ServiceLocator.GetService<INavigationService>().NavigateAsync("TutorialsListView");

        }

        private void OpenContactUsDialog()
        {
            // Shows a confirmation dialog first; the contact sheet is only built and sent from its
            // ConfirmAction callback.
            MessagingCenter.Send<object, Core.Utility.Messages.Message>(this, "message", new Core.Utility.Messages.Message
            {
                Type = MessageType.ActionDialog,
                Text = StringService.GetLocalizedString("side_bar_contact_us_confirmation"),
                ConfirmAction = new Action<bool>(arg =>
                    {
                        // The dictionary keys phoneNumber, email and producerName are what the
                        // ContactUs message carries to its receiver.
                        var contactDetails = new Dictionary<string, string>();
                        contactDetails.Add("phoneNumber", phonenumber);
                        contactDetails.Add("email", email);
                        contactDetails.Add("producerName", producername);

                        var menuList = new List<ImageMenuItem>();
                        // The review item is only offered to a session that is logged in and not
                        // anonymous; otherwise the menu list is sent empty.
                        if (!AppProperties.Instance().IsLoggedOut && !Account.Current.IsAnonymous)
                        {
                            var menuItemReview = new ImageMenuItem()
                            {
                                Title = StringService.GetLocalizedString("all_review"),
                                IsBorderVisible = true,
                                Command = new Command(() =>
                                {
                                    // Marks the feedback dialog as already shown before opening
                                    // it.
                                    AppProperties.Instance().IsFeedbackDialogAlreadyShownToUser = true;
                                    FeedbackFormRouter.ShowCustomerFeedback();
                                }),
                            };

                            menuList.Add(menuItemReview);
                        }

                        MessagingCenter.Send<object, Core.Utility.Messages.Message>(this, "message", new Core.Utility.Messages.Message
                        {
                            Type = MessageType.ContactUs,
                            ReferenceContentPage = (ContentPage)ContextPage,
                            ContactDetails = contactDetails,
                            MenuItems = menuList
                        });
                    })
            });
        }

        /// <summary>
        /// Shows the referral prompt. When ConfirmAsync returns false, it starts the share sheet
        /// and returns true; when it returns true, it returns false and shares nothing.
        /// </summary>
        private async Task<bool> ShowReferralDialog()
        {
            string msg= StringService.GetLocalizedString("referral_message");
            var confirm = await Dialog.ConfirmAsync(StringService.GetLocalizedString("referral_title"), msg, StringService.GetLocalizedString("dont_share"), StringService.GetLocalizedString("send_free_trial_kit"));

            if (!confirm)
            {
                SendFreeTrialKit();
            }
            return !confirm;
        }

        /// <summary>
        /// Opens the platform share sheet through Xamarin.Essentials with fixed, non-localized
        /// text. Because the method is async void, callers cannot await it or catch its errors.
        /// </summary>
        public async void SendFreeTrialKit()
        {
            await Share.RequestAsync(new ShareTextRequest
            {
                Text = "You must check out the amazing SmartRock 3 sensors from Northfield Sensors. We've been using them to monitor the temperature and strength of our concrete, and they work great! You can even get a free sample here: https://info.vendor.example/smartrock-trial-kit"
            });
        }
        #endregion
    }
}
