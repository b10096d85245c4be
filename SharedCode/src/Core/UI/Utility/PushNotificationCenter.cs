/*
 * Starts push notifications once per process and routes what opened notifications carry.
 * SubscribeAllAsync decides when PerformInitializations may run. That method initializes the
 * platform service and, only when permission is granted, attaches handlers that save the device
 * token, refresh data for foreground notifications and keep an opened notification's action in
 * GlobalValues.PushnotificationAction. HandleNotificationOpened takes that stored action, parses
 * it as JSON and then navigates in the app, opens a browser or shows company selection, switching
 * company first when the notification belongs to another one.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Core.Authentication.Model;
using Core.DAL.DBModel;
using Core.DAL.DBServices;
using Core.UI.SyncTasks;
using Core.Utility;
using Core.Utility.DialogUtil;
using Core.Utility.Messages;
using Core.Utility.Properties;
using Core.Utility.Services;
using Newtonsoft.Json;
using Sentry;
using SmartRock.SyncTasks;
using Xamarin.Forms;
using EventArgs = System.EventArgs;
using EventArgs2 = Core.Utility.EventArgs;
using ServiceLocator = Core.Utility.ServiceLocator;

namespace Core.UI.Utility
{
    public static class PushNotificationCenter
    {
        private static Core.Utility.Services.IPushNotification pushNotificationService;
        /// <summary>
        /// Set at the start of PerformInitializations, so any later call does nothing, even when
        /// the first one returned early for lack of permission.
        /// </summary>
        public static bool Inited = false;

        public static async Task SubscribeAllAsync()
        {
            pushNotificationService = ServiceLocator.GetService<Core.Utility.Services.IPushNotification>();

            // On iOS, when the terms are not yet accepted, a confirm dialog comes first and
            // initialization runs only from its confirm action; declining leaves Inited false, so
            // a later call can try again.
            if (Device.RuntimePlatform == "iOS")
            {
	            if (!AppProperties.Instance().IsTermAndConditionAccepted)
	            {
		            MessagingCenter.Send<object, Message>(nameof(PushNotificationCenter), "message", new Message
		            {
			            Type = MessageType.Confirm,
			            Title = StringService.GetLocalizedString("notification_pre_dialog_title"),
			            Text = StringService.GetLocalizedString("notification_pre_dialog_message"),
			            ConfirmAction = async arg => { await PerformInitializations(); },
		            });
	            }
	            else
	            {
		            await PerformInitializations();
	            }
            }
            else
            {
                await PerformInitializations();
            }
        }

        public static async Task PerformInitializations()
        {
            if (Inited == false)
            {
	            Inited = true;
                await pushNotificationService.InitializeAsync();

                // Without permission, periodic sync is started instead and no handlers are
                // attached.
                if (!await DevicePermissionManager.IsPushNotificationPermissionGranted())
                {
                    SyncCloudTaskManager.InitialPeriodicSync();
                    return;
                }
                
                #region ----- HANDLE EVENTS -----

                // Both token events lead to the same save, which resyncs device info only when the
                // token changed.
                pushNotificationService.OnTokenRegistered += (sender, e) => { SaveDeviceToken(); };
                pushNotificationService.OnTokenRefresh += (sender, e) => { SaveDeviceToken(); };
                pushNotificationService.OnNotificationReceived += (sender, e) =>
                {
                    // Notifications that arrive while the app is not in the foreground trigger no
                    // refresh here.
                    if (GlobalValues.AppStatus == AppStatus.Foreground)
                    {
                        MessagingCenter.Send<object, object>(nameof(PushNotificationCenter), "i_update_data", null);
                    }
                };
                pushNotificationService.OnNotificationOpened += (sender, e) =>
                {
                    var gcmData = e.Data;
                    
                    // The gcm key is handled at once, while a plain "action" key is only stored
                    // for a later HandleNotificationOpened call.
                    if (gcmData?.ContainsKey("gcm.notification.action") == true)
                    {
                        GlobalValues.PushnotificationAction = gcmData?["gcm.notification.action"];
                        HandleNotificationOpened();
                    }
                    else if (gcmData?.ContainsKey("action") == true)
                    {
                        GlobalValues.PushnotificationAction = gcmData?["action"];
                    }
                };

                #endregion
            }
        }

        /// <summary>
        /// Stores the current token every time and syncs device info only when no token was stored
        /// before or it differs. Example: stored "A" and current "A" cause no sync, while current
        /// "B" does.
        /// </summary>
        public static void SaveDeviceToken()
        {
	        string currentToken = pushNotificationService?.Token;
	        string storedToken  = DeviceProperties.Instance().DeviceToken;
	        
            DeviceProperties.Instance().DeviceToken = currentToken;

            if (storedToken == null || !storedToken.Equals(currentToken))
            {
                SyncDeviceInfoTaskManager.SyncDeviceInformation();
            }
        }

        public static string GetDeviceToken()
        {
            return DeviceProperties.Instance().DeviceToken;
        }

        public static void HandleNotificationOpened()
        {
	        // The stored action is cleared before parsing, so each notification is handled once.
	        // The JSON is read for "name", an optional "company_uuid" and "details".
	        var jsonString = GlobalValues.PushnotificationAction;
	        
            if (jsonString == null) return;
            
	        GlobalValues.PushnotificationAction = null;
	        
            var valueData = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonString);

	        var name = valueData["name"];
	        
            if (name == null)
	            return;

            var companyuuid = string.Empty;
            if (valueData.ContainsKey("company_uuid"))
            {
                if (valueData["company_uuid"] != null)
                {
                    companyuuid = valueData["company_uuid"].ToString();
                }
            }

            // name is an object, so a case matches only when it holds exactly that string.
            switch (name)
			{
				case "navigation":
                    if (Account.Current.IsAnonymous)
					{
						GlobalValues.PushnotificationAction = null;
						return;
					}

                    var details = valueData["details"];
                    if (details == null)
                        return;

                    // details arrives as a parsed JSON object rather than a string map, so it is
                    // serialized again and read back as string pairs, of which "page" and "uuid"
                    // are used.
                    var detail =
                        JsonConvert.DeserializeObject<Dictionary<string, string>>(
                            JsonConvert.SerializeObject(details));
                    // A navigation notification without company_uuid does nothing. For the current
                    // company it navigates directly; for any other company it checks the user's
                    // companies on the main thread and switches.
                    if (companyuuid != string.Empty)
                    {
                        if (companyuuid == Account.Current.CompanyUUID)
                        {
                            NavigateTo(detail["page"], detail["uuid"]);
                        }
                        else
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await CheckNotificationIsPartOfUserCompanies (companyuuid);
                            });
                        }
                    }
					break;
				case "url":
					var url = new object();
					
					if (valueData.ContainsKey("details"))
					{
						if (valueData["details"] != null)
						{
							url = valueData["details"];
							if (url == "")
							{
								return;
							}
						}
						else
						{
							return;
						}
					}
					else
					{
						return;
					}

					// RelativeOrAbsolute lets relative strings pass as well.
					if (Uri.TryCreate(url.ToString(), UriKind.RelativeOrAbsolute, out var URI))
					{
						var uri = URI;
						// Opens the link in the system's preferred browser with the theme
						// background color on the toolbar.
						var options = new Xamarin.Essentials.BrowserLaunchOptions
						{
							LaunchMode      = Xamarin.Essentials.BrowserLaunchMode.SystemPreferred,
							TitleMode       = Xamarin.Essentials.BrowserTitleMode.Show,
							PreferredToolbarColor = ThemeManager.Current.LannelorBackgroundColor,
							PreferredControlColor = Color.White
						};

                        Xamarin.Essentials.Browser.OpenAsync(uri, options);
                    }
					break;
				case "newcompany":
					if (Account.Current.IsAnonymous)
					{
						GlobalValues.PushnotificationAction = null;
						return;
					}

					NavigateToCompanySelection();
					break;
			}
        }

        private static void NavigateToCompanySelection()
        {
	        var interactor = new SharedCode.UI.Scene.CompanySelection.CompanySelectionInteractor();

	        // The router gets the interactor as its data store before the page is opened with it.
	        var router = new SharedCode.UI.Scene.CompanySelection.CompanySelectionRouter ()
	        {
		        DataStore = interactor,
	        };

	        ServiceLocator.GetService<Core.Utility.Services.INavigationService> ().NavigateAsync ("CompanySelectionPage", router);
        }

        /// <summary>
        /// Fetches the user's company list if it is not loaded yet, then selects each entry whose
        /// company UUID matches and resets navigation to "Main" when the selection succeeds.
        /// </summary>
        private static async Task CheckNotificationIsPartOfUserCompanies(string companyuuid)
        {
            if (Account.Current.PlatformUsers == null)
            {
                await CompanySelectionTaskManager.GetCompanyListForUser();
            }
            
            if (Account.Current.PlatformUsers != null && Account.Current.PlatformUsers.Count > 0)
            {
                foreach (var user in Account.Current.PlatformUsers)
                {
                    if (user.PlatformUsers_Company.UUID == companyuuid)
                    {
                        bool? success = await CompanySelectionTaskManager.SetCompanySelected(user) as bool?;
                        if (success == true)
                        {
                            await ServiceLocator.GetService<Core.Utility.Services.INavigationService>().PushAsyncAsRoot("Main");
                        }
                    }
                }
            }
        }

		private static void NavigateTo(string page, string uuid)
		{
			// A null or empty uuid means no navigation.
			if (!string.IsNullOrEmpty(uuid))
			{
				ServiceLocator.GetService<INavigationService>().NavigateAsync(page, uuid);
			}
		}
    }
}
