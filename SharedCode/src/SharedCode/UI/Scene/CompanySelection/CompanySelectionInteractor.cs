/*
 * Lists the companies a signed-in user may switch to, and switches the account to the one the user
 * picks. GetCompanyList loads the user's platform memberships, keeps them in listOfPlatformUsers
 * and turns the qualifying ones into rows. SelectedCompany stores the tapped row and runs
 * SaveAsync, which looks up the matching membership in that stored list, applies it, resets
 * navigation through the router and then restarts sync. GetCompanyList must therefore finish
 * before a selection is saved. CompanySelectionFields is the bindable row shown for each company.
 */
using System;
using System.Linq;
using Core.Authentication.Model;
using SmartRock.SyncTasks;
using Core.UI.SyncTasks;
using Core.Utility.Services;
using SharedCode.UI.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Core.Utility;
using Core.Utility.Custom;
using System.ComponentModel;
using Xamarin.Forms;
using Core.Utility.DialogUtil;

namespace SharedCode.UI.Scene.CompanySelection
{
    public class CompanySelectionInteractor : CompanySelectionBusinessLogic, IDetailInteractor, IInteractor, CompanySelectionDataStore
    {
        /// <summary>
        /// SaveAsync asks the router whether the screen was reached from the main page, and the
        /// answer decides the new root page after a switch.
        /// </summary>
        public CompanySelectionRoutingLogic Router { get; set; }
        public CompanySelectionDisplayLogic Presenter { get; set; }


        /// <summary>
        /// Holds the memberships from the last GetCompanyList call; SaveAsync iterates it, so it
        /// must be loaded before a different company is saved.
        /// </summary>
        List<PlatformUsers> listOfPlatformUsers = new List<PlatformUsers>();
        /// <summary>
        /// Holds the row chosen through SelectedCompany; while it is null, SaveAsync does nothing.
        /// </summary>
        CompanySelectionFields NewCompanySelected = new CompanySelectionFields();

        public CompanySelectionInteractor()
        {
            // Both fields start out null, so nothing is selected or loaded until GetCompanyList
            // and SelectedCompany run.
            NewCompanySelected = null;
            listOfPlatformUsers = null;
        }
        /// <summary>
        /// Builds a fresh collection on each call, so rows never pile up across calls; a null or
        /// empty result from the task manager gives an empty collection.
        /// </summary>
        public async Task<ObservableCollection<CompanySelectionFields>> GetCompanyList()
        {
            ObservableCollection<CompanySelectionFields> listofCompanies = new ObservableCollection<CompanySelectionFields>();

            listOfPlatformUsers = await CompanySelectionTaskManager.GetCompanyListForUser();

            if (listOfPlatformUsers != null && listOfPlatformUsers.Count > 0)
            {
                foreach (PlatformUsers user in listOfPlatformUsers)
                {
                    // A membership becomes a row only if it is active and its company has a name,
                    // a UUID and an access-app list that contains the current app's name, compared
                    // case-insensitively, so a lower-case entry of the same name still matches.
                    if (user.PlatformUsers_Company != null
                        && user.PlatformUsers_Company.Name != null
                        && user.PlatformUsers_Company.UUID != null
                        && user.PlatformUsers_Company.AccessApps != null
                        && user.PlatformUsers_Company.AccessApps.Contains(GlobalValues.App.ToString(), StringComparer.OrdinalIgnoreCase)
                        && user.IsActive)
                    {
                        string role = string.Empty;

                        switch (GlobalValues.App)
                        {
                            case AppType.SmartRock:
                                role = user.Roles.SmartRockRole.RoleString;
                                break;
                            case AppType.SmartConcrete:
                                role = user.Roles.SmartConcreteRole.RoleString;
                                break;
                        }

                        // Each row carries only the company name and UUID, and SecondItem is left
                        // blank.
                        listofCompanies.Add(new CompanySelectionFields { FirstItem = user.PlatformUsers_Company.Name, CompanyUUID = user.PlatformUsers_Company.UUID, SecondItem = "" });
                    }
                }
            }

            return listofCompanies;
        }

        public async Task SaveAsync()
        {
            // Returns at once when MultipleTapReceiver reports a multiple tap, so one selection is
            // not processed twice.
            if(MultipleTapReceiver.IsMultipleTap)
            {
                return;
            }
            var navigation = ServiceLocator.GetService<INavigationService>();

            if (NewCompanySelected != null)
            {
                // Picking the company that is already on the account changes nothing.
                if (NewCompanySelected?.CompanyUUID != Account.Current.CompanyUUID)
                {
                    // Every membership whose company UUID matches is applied in turn, so a
                    // duplicate UUID would be set and navigated more than once.
                    foreach (PlatformUsers user in listOfPlatformUsers)
                    {
                        if (NewCompanySelected?.CompanyUUID == user.PlatformUsers_Company?.UUID)
                        {
                            var success = await CompanySelectionTaskManager.SetCompanySelected(user);
                            if (success is true)
                            {
                                // The new root is Main when the screen was opened from the main
                                // page and Migration otherwise; navigation happens before the
                                // project sync starts.
                                if (Router.IsFromMainMenu())
                                {
                                    await navigation.PushAsyncAsRoot("Main");
                                }
                                else
                                {
                                    await navigation.PushAsyncAsRoot("Migration");
                                }
                                
                                // Projects are synced after navigating, and only then are the
                                // scanning/download tasks cancelled and hub sync stopped.
                                await Core.UI.SyncTasks.SyncCloudTaskManager.SyncProjects(byUser: false, AccountType.Normal);
                                BLEScanningDownloadingTaskManager.CancelAll();
                                SyncHubTaskManager.StopAll();
                            }
                            else
                            {
                            // If applying the company fails, a localized generic error alert is
                            // shown and the account keeps its current company.
                            Dialog.AlertAsync(string.Empty, StringService.GetLocalizedString("all_generic_errormsg"), StringService.GetLocalizedString("all_ok_uppercase"));
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Called when a row is tapped: it records the row first, so SaveAsync sees the new
        /// selection.
        /// </summary>
        public async void SelectedCompany(CompanySelectionFields selectedCompany)
        {
            NewCompanySelected = selectedCompany;
            await SaveAsync();
        }
        /// <summary>
        /// This and the other form-related members below have empty bodies here.
        /// </summary>
        public void UpdateTitle()
        {

        }
        public void UpdateSubtitle()
        {

        }
        public void UpdateBottomButton()
        {

        }
        public void ChangeOptionalSettingsVisible()
        {

        }
        public string NavigatedFrom { get; set; }

        public void WatchFormUpdate()
        {

        }
        public void UnWatchFormUpdate()
        {

        }
        public void CheckAbleToSave(object sender, PropertyChangedEventArgs e)
        {

        }
    }
    /// <summary>
    /// Only FirstItem raises a change notification, so later changes to SecondItem or CompanyUUID
    /// are not pushed to a bound view.
    /// </summary>
    public class CompanySelectionFields : ObservableObject
    {
		string _companyName;
		public string FirstItem {
			get {
				return _companyName;
			}
			set
			{
				_companyName = value;
				OnPropertyChanged(nameof(FirstItem));
			}
		}
        public string SecondItem { get; set; }
        public string CompanyUUID { get; set; }
        /// <summary>
        /// The title colour is read from the current theme on each access, and the text layout
        /// values below are fixed.
        /// </summary>
        public Color TitleColor { get { return ThemeManager.Current.TitleColor; } }
        public string LineBreakOption { get { return "TailTruncate"; } }
        public string SecondItemFontSize { get { return "13"; } }
    }
}
