/*
 * Lists the active concrete mixes. In Selection mode, tapping a mix stores it in SelectedMix and
 * navigates back so the opening page can read it. A database change subscription on the active
 * mixes is created when the list loads, and both subscriptions are disposed when the page
 * disappears.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.DAL;
using Core.DAL.DBModel;
using Core.UI.Models;
using Core.Utility;
using Core.Utility.Messages;
using Core.Utility.Services;
using Realms;
using Xamarin.Forms;

namespace Core.UI.ViewModels
{
    public class SCMixesViewModel : ListViewModelBase<ConcreteMix, SmartConcreteMixCell>
    {
        private IList<ConcreteMixList> _allMixListItems;

        private IDisposable subscriptionOnAllPlantListUpdateInDB;
        private IDisposable subscriptionOnAllMixListUpdateInDB;

        public SCMixesPageOpenType OpenPageFor { get; private set; }

        public SensorDataViewModel DataViewModel { get; set; }

        public NewSensorViewModel SensorViewModel { get; set; }

        public ConcreteMix SelectedMix { get; private set; }

        public IList<ConcreteMixList> AllMixListItems
        {
            get => _allMixListItems;
            set
            {
                _allMixListItems = value;
                OnPropertyChanged(nameof(AllMixListItems));
            }
        }

        public SCMixesViewModel(ContentPage page, SCMixesPageOpenType openPageFor = SCMixesPageOpenType.View) : base(page)
        {
            OpenPageFor = openPageFor;

            InitializeToolBar(StringService.GetLocalizedString("sc_mixes_title"), false, false);

            RefreshData();

            // Disposing on Disappearing stops database notifications from reaching this view model
            // after the page is gone; the null-conditional calls cover subscriptions that were
            // never created.
            ContextPage.Disappearing += (sender, e) =>
            {
                subscriptionOnAllMixListUpdateInDB?.Dispose();
                subscriptionOnAllPlantListUpdateInDB?.Dispose();
            };
        }

        protected override void LoadListAndSubscribeListUpdate()
        {
            // The callback fires on each change to the active-mix query result and asks the view
            // to reload.
            subscriptionOnAllMixListUpdateInDB = DalServiceManager.GetActiveMixesResult().SubscribeForNotifications((dbsender, changes, error) =>
            {
                ReloadViewData();
            });
        }

        protected override void ReloadViewData()
        {
        }

        public override void OnPageDisAppearing()
        {
            base.OnPageDisAppearing();
        }

        public override void Add()
        {
            
        }

        public override void OpenSelectItemPage()
        {
            try
            {
                // AboutToLeave stops repeated taps from starting a second navigation. If an
                // exception is thrown, it is reset so another selection can be made.
                if (!AboutToLeave)
                {
                    AboutToLeave = true;

                    if (OpenPageFor == SCMixesPageOpenType.Selection)
                    {
                        // Stores the underlying database object of the tapped cell, not the cell
                        // itself.
                        SelectedMix = _selectedItem.DBEntity;
                        ServiceLocator.GetService<INavigationService>().GoBack();
                    }
                }
            }
            catch (Exception)
            {
                AboutToLeave = false;
            }
        }

        public override async Task RefreshData()
        {
        }
    }
}
