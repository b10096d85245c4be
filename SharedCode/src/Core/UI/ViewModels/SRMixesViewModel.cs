/*
 * Two list view models for list pages: one lists concrete mixes, the other lists the sections of
 * one project. Each turns its data source into cells in ReloadViewData and rebuilds them when the
 * database sends a change notification. When a cell's right image is tapped, the tapped cell is
 * stored and an action menu is sent as a "message" through MessagingCenter. The menu's edit, share
 * and delete commands act on that stored cell, so the tap must come first. Navigation is guarded
 * by the inherited AboutToLeave flag, which is set before leaving so repeated taps do not navigate
 * twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Realms;
using Core.DAL.DBModel;
using Core.Utility.Services;
using Core.Utility;
using Xamarin.Forms;
using Core.Utility.Messages;
using Core.UI.Views;
using Core.UI.Utility;
using Core.UI.Models;
using Core.Utility.Custom;
using Core.Authentication.Model;

namespace Core.UI.ViewModels
{
    /// <summary>
    /// Lists concrete mixes either for editing, with an action menu and bottom button, or for
    /// picking one mix that is handed back to a calling view model when the page disappears.
    /// </summary>
    public class SRMixesViewModel : ListViewModelBase<ConcreteMix, SmartConcreteMixCell>, IGridCellWithLeftRightImagesAndTwoTitlesItemHost
    {
        /// <summary>
        /// Open page for: edit or selection
        /// </summary>
        public SRMixesPageOpenType OpenPageFor { get; private set; }

        public NewMixPage mixPage;
        /// <summary>
        /// Backing field for SelectedMixCell. It is set on every right-image tap, including to null
        /// for a non-cell object, and read by the share, edit and delete commands.
        /// </summary>
        private SmartConcreteMixCell _selectedMixCell;
        /// <summary>
        /// Concrete mix selected
        /// </summary>
        public ConcreteMix SelectedMix { get; private set; }
        /// <summary>
        /// Receives SelectedMix through ApplyMix in OnPageDisAppearing; while it is null nothing is
        /// applied to it.
        /// </summary>
        public SensorDataViewModel DataViewModel { get; set; }
        public NewSensorViewModel SensorViewModel { get; set; }
        /// <summary>
        /// Starts true; the constructor turns it off in selection mode.
        /// </summary>
        private bool _isVisibleBottomButton = true;

        public SRMixesViewModel(ContentPage page, SRMixesPageOpenType openPageFor = SRMixesPageOpenType.Edit)
            : base(page)
        {
            InitializeToolBar(Core.Utility.StringService.GetLocalizedString("mixes_title"));
            // Builds the shared action menu once. If MenuItems is still empty here,
            // InsertShareItem skips the share entry, and UpdateShareMenuItem adds it on the first
            // tap of a non-demo mix.
            LoadMenuItems();
            OpenPageFor = openPageFor;
            if (openPageFor == SRMixesPageOpenType.Selection)
            {
                IsVisibleBottomButton = false;
            }
            // LoadListAndSubscribeListUpdate later casts DataList to IQueryable<ConcreteMix> to
            // subscribe for changes, so this result is used as a query.
            DataList = DalServiceManager.GetActiveMixesResult();
            ReloadViewData();
        }

        protected override void ReloadViewData()
        {
            // Mixes marked deleted are dropped here, so a mix removed through MarkDeleted
            // disappears on the next rebuild. Cells are visible only in edit mode and only when
            // the current account has MixGranted; in selection mode every cell gets false.
            var cells = DataList.Where(entity => !entity.IsDeleted)
                .Select(item => new SmartConcreteMixCell()
                {
                    DBEntity = item,
                    IsVisible = OpenPageFor == SRMixesPageOpenType.Edit && Account.Current.MixGranted
                }).ToList();

            // Replaces the whole cell list with the rebuilt one on each reload.
            SetItems(cells);
        }

        /// <summary>
        /// Open selected mix page, for edit or selected an item for the calling view (a sensor for example)
        /// </summary>
        public override void OpenSelectItemPage()
        {
            // In selection mode the mix is only recorded before going back; it is handed to the
            // caller later, in OnPageDisAppearing.
            if (OpenPageFor == SRMixesPageOpenType.Selection)
            {
                try
                {
                    if (!AboutToLeave)
                    {
                        // Set before reading the entity and navigating, so a second tap while
                        // leaving does nothing.
                        AboutToLeave = true;
                        SelectedMix = _selectedItem.DBEntity;
                        ServiceLocator.GetService<INavigationService>().GoBack();
                    }
                } catch (Exception exc) {
                    // Resetting the flag lets the user try again after a failed selection or
                    // navigation.
                    AboutToLeave = false;
                }
            }
            else if (OpenPageFor == SRMixesPageOpenType.Edit)
            {
                // Edit mode opens the editor through the Edit(ConcreteMix) overload, using the
                // item selected in the base list.
                Edit(_selectedItem.DBEntity);
            }
        }

        protected override void LoadListAndSubscribeListUpdate()
        {
            // Each notification for the query rebuilds all cells through ReloadViewData; the error
            // argument is not inspected.
            subscriptionOnListUpdateInDB = (DataList as IQueryable<ConcreteMix>).SubscribeForNotifications((dbsender, changes, error) => ReloadViewData());
        }

        /// <summary>
        /// Open add page for adding new mix
        /// </summary>
        public override async void Add()
        {
            TraceEvent("Mixes -> Create a mix", "");
            try
            {
                // The flag blocks a second modal from opening while the first is still being
                // pushed.
                if (!AboutToLeave) {
                    AboutToLeave = true;
                    // A null parameter asks the NewMaturityCalibration page for a new mix; the
                    // edit paths pass an existing mix to the same route.
                    await ServiceLocator.GetService<INavigationService>().NavigateModalAsync("NewMaturityCalibration", null);
                }
            } catch (Exception exc) {
                Logger.Debug(exc);
                // Cleared only on failure, so a later Add or Edit is still possible.
                AboutToLeave = false;
            }
        }

        /// <summary>
        /// Open edit page for editing concrete mix content
        /// </summary>
        async void Edit(ConcreteMix dBEntity)
        {
            // Reads UUID and Name before the try block, so dBEntity must not be null here.
            DiagnosticTool.LogEvent(nameof(SRMixesViewModel), "Mixes -> Edit a mix", new Dictionary<string, string>() {
                { "uuid" , dBEntity.UUID },
                { "name" , dBEntity.Name }
            });
            try
            {
                if (!AboutToLeave) {
                    AboutToLeave = true;
                    await ServiceLocator.GetService<INavigationService>().NavigateModalAsync("NewMaturityCalibration", dBEntity);
                }
            } catch (Exception exc) {
                AboutToLeave = false;
            }
        }

        public bool IsVisibleBottomButton
        {
            get { return _isVisibleBottomButton; }
            set
            {
                _isVisibleBottomButton = value;
                // Raised by name so a binding can show or hide the bottom button.
                OnPropertyChanged("IsVisibleBottomButton");
            }
        }

        /// <summary>
        /// Apply selected mix to data and news sensor viewmodels
        /// </summary>
        public override void OnPageDisAppearing()
        {
            // Runs the base handling first, then applies the selection.
            base.OnPageDisAppearing();
            // SelectedMix is set only in OpenSelectItemPage's selection branch, so in edit mode
            // nothing is applied. When both targets are set, both receive the same mix.
            if (SelectedMix != null && DataViewModel != null)
            {
                DataViewModel.ApplyMix(SelectedMix);
            }
            if (SelectedMix != null && SensorViewModel != null)
            {
                SensorViewModel.ApplyMix(SelectedMix);
            }
        }

        public void OnRightImageTapped(object tappedObject)
        {
            // A tap on anything other than a SmartConcreteMixCell clears the selection and shows
            // no menu.
            SelectedMixCell = tappedObject as SmartConcreteMixCell;
            if(SelectedMixCell == null)
            {
                return;
            }
            // MenuItems is one list shared by all cells, so the share entry is adjusted for this
            // mix before the menu is sent.
            UpdateShareMenuItem();
            // The receiver of "message" shows the action menu, titled with the cell, whose
            // commands later act on SelectedMixCell.
            MessagingCenter.Send<object, Message>(this, "message", new Message { Type = MessageType.Action, Title = SelectedMixCell.Title, MenuItems = MenuItems });
        }

        private void LoadMenuItems()
        {
            InsertShareItem();
            // Edit gets Code 0. Delete is added only when the account has EditGranted, and it
            // keeps the default Code.
            MenuItems.Add(new ImageMenuItem { Image = "all_editicon.png", Title = StringService.GetLocalizedString("all_edit"), Command = new Command(() => { Edit(); }), Code = 0 });
            if (LoggedInAccount.EditGranted)
            {
                MenuItems.Add(new ImageMenuItem { Image = "all_deleteicon.png", Title = StringService.GetLocalizedString("all_delete"), Command = new Command(() => { DeleteMix(); }) });
            }
        }

        private void UpdateShareMenuItem()
        {
            // Code 2 marks the mix share entry. For example, after a tap on a demo mix the entry
            // is removed; a later tap on a non-demo mix inserts it again at index 1.
            ImageMenuItem shareMenuItem = MenuItems.FirstOrDefault(item => item.Code == 2);
            if (shareMenuItem == null && !SelectedMixCell.DBEntity.IsDemo)
            {
                InsertShareItem();
            }
            else if (shareMenuItem != null && SelectedMixCell.DBEntity.IsDemo)
            {
                MenuItems.Remove(shareMenuItem);
            }
        }

        private void InsertShareItem()
        {
            if (LoggedInAccount.ShareGranted)
            {
                // Insert at index 1 needs at least one existing item. The Count check keeps the
                // index valid, and the entry lands right after Edit.
                if (MenuItems != null && MenuItems.Count > 0)
                {
                    MenuItems.Insert(1, new ImageMenuItem { Image = "all_shareicon.png", Title = StringService.GetLocalizedString("mixes_share"), Command = new Command(async () => { await ShareMix(); }), Code = 2 });
                }
            }
        }

        private async System.Threading.Tasks.Task ShareMix()
        {
            // Exports the mix of the most recently tapped cell; it does nothing if no cell was
            // tapped.
            if (SelectedMixCell != null && SelectedMixCell.DBEntity != null)
            {
                TraceEvent("Mixes -> Share mix", SelectedMixCell.DBEntity);
                await ShareHelper.Export(SelectedMixCell.DBEntity);
            }
        }

        private void DeleteMix()
        {
            if (SelectedMixCell != null)
            {
                // Finds active sensors still using this mix. A null result is treated the same as
                // none.
                var sensors = DalServiceManager.GetAllActiveSensorsUsingMix(SelectedMixCell.DBEntity)?.ToList();

                // The default prompt is the localized delete word, two spaces, then the mix title.
                var deleteMessage = StringService.GetLocalizedString("all_delete") + "  " + SelectedMixCell.Title;
                if (sensors != null && sensors.Count() > 0)
                {
                    // When sensors use the mix, a localized format string takes the title as
                    // argument {0} instead.
                    deleteMessage = String.Format(StringService.GetLocalizedString("mixes_msg_delete"), SelectedMixCell.Title);
                }

                // ConfirmAction runs only after the user confirms the prompt, and it reads
                // SelectedMixCell at that time.
                MessagingCenter.Send<object, Message>(this, "message", new Message { Type = MessageType.Confirmation, Text = deleteMessage,
                    ConfirmAction = (arg) =>
                    {
                        TraceEvent("Mixes -> Delete a mix", SelectedMixCell.DBEntity);
                        // MarkDeleted marks the entity as deleted rather than removing it, and
                        // commits the change. On success "i_update_data" is broadcast and the mix
                        // drops out of the list through the IsDeleted filter.
                        if(DalServiceManager.MarkDeleted(SelectedMixCell.DBEntity, commit: true))
                        {
                            MessagingCenter.Send<object, object>(this, "i_update_data", null);
                            MessagingCenter.Send<object, Message>(this, "message", new Message { Type = MessageType.Information, Text = StringService.GetLocalizedString("mixes_deleted") });
                        }
                        else
                        {
                            MessagingCenter.Send<object, Message>(this, "message", new Message { Type = MessageType.Error, Text = StringService.GetLocalizedString("mixes_deleted_failure") });
                        }
                    }, Code = 1
                });
            }
        }

        /// <summary>
        /// Parameterless overload used by the menu command. It edits the tapped cell's mix, traces
        /// with TraceEvent and logs failures.
        /// </summary>
        private async System.Threading.Tasks.Task Edit()
        {
            if (SelectedMixCell != null && SelectedMixCell.DBEntity != null)
            {
                TraceEvent("Mixes -> Edit a mix", SelectedMixCell.DBEntity);
                try
                {
                    if (!AboutToLeave) {
                        AboutToLeave = true;
                        await ServiceLocator.GetService<INavigationService>().NavigateModalAsync("NewMaturityCalibration", SelectedMixCell.DBEntity);
                    }
                } catch (Exception exc) {
                    Logger.Debug(exc);
                    AboutToLeave = false;
                }
            }
        }

        public SmartConcreteMixCell SelectedMixCell
        {
            get { return _selectedMixCell; }
            set
            {
                _selectedMixCell = value;
                // Raised by name so bindings can follow the tapped cell.
                OnPropertyChanged("SelectedMixCell");
            }
        }

    }

    /// <summary>
    /// Lists the sections of one project. Tapping a section opens its sensors, and the action menu
    /// edits, deletes or shares the whole project.
    /// </summary>
    public sealed class SectionsViewModel : ListViewModelBase<Section, SectionCell>, IGridCellWithLeftRightImagesAndTwoTitlesItemHost
    {
        /// <summary>
        /// The project whose Sections collection is the data source. Its archived, demo and
        /// read-only flags gate editing, adding and sharing.
        /// </summary>
        Project _project;

        public NewSectionPage sectionPage;

        private SectionCell _selectedSectionCell;
        
        public SectionsViewModel(Project project, ContentPage page)
            : base(page)
        {
            // Assigned first, because the toolbar title and the data list both come from the
            // project.
            _project = project;
            InitializeToolBar(project.Name);
            LoadMenuItems();
            // DataList is the project's Sections collection, which LoadListAndSubscribeListUpdate
            // also watches.
            DataList = _project.Sections;
            ReloadViewData();
        }

        public override void OnPageAppearing()
        {
            base.OnPageAppearing();
            try
            {
                // When returning to this page, the section last opened is marked read and
                // committed; any failure is only logged.
                if (SelectedEntity != null)
                {
                    DalServiceManager.MarkRead((Section)SelectedEntity, commit: true);
                }
            }
            catch(Exception exc)
            {
                Logger.Debug(exc);
            }
        }

        protected override void LoadListAndSubscribeListUpdate()
        {
            // Reloads right away, so the list is current before the first notification arrives.
            ReloadViewData();
            subscriptionOnListUpdateInDB = _project.Sections.SubscribeForNotifications((dbsender, changes, error) =>
            {
                // Each change notification posts the rebuild to the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    ReloadViewData();
                });
            });
        }

        public override bool CanEdit()
        {
            // Archived projects are never editable, whatever the base class allows.
            return !_project.IsArchived && base.CanEdit();
        }

        protected override Project Project
        {
            get
            {
                // Gives base-class members that read Project access to this list's project.
                return _project;
            }
        }

        public override async void OpenSelectItemPage()
        {
            if (_selectedItem != null)
            {
                TraceEvent("Sections -> Open a section", _selectedItem.DBEntity);
                try
                {
                    if (!AboutToLeave) {
                        AboutToLeave = true;
                        // Opens the Sensors page for the chosen section; it is skipped while a
                        // navigation is already in progress.
                        ServiceLocator.GetService<INavigationService>().NavigateAsync("Sensors", _selectedItem.DBEntity);
                    }
                } catch (Exception exc) {
                    AboutToLeave = false;
                }
            }
        }

        public override async void Add()
        {
            TraceEvent("Sections -> Create a section", "");
            // Demo or read-only projects return before AboutToLeave is set, so the flag stays
            // clear.
            if (IsDemoOrReadOnly())
            {
                return;
            }

            if (!AboutToLeave) {
                AboutToLeave = true;
                // NewSection receives the project to create a new section in; Edit passes a
                // section to the same route.
                ServiceLocator.GetService<INavigationService>().NavigateModalAsync("NewSection", _project);
            }
        }

        public SectionCell SelectedSectionCell
        {
            get { return _selectedSectionCell; }
            set
            {
                _selectedSectionCell = value;
                OnPropertyChanged("SelectedSectionCell");
            }
        }


        private void LoadMenuItems()
        {
            // Edit has no Code. Delete is added only when the account has EditGranted.
            MenuItems.Add(new ImageMenuItem { Image = "all_editicon.png", Title = StringService.GetLocalizedString("all_edit"), Command = new Command(() => { Edit(); }) });
            if (LoggedInAccount.EditGranted)
            {
                MenuItems.Add(new ImageMenuItem { Image = "all_deleteicon.png", Title = StringService.GetLocalizedString("all_delete"), Command = new Command(() => { Delete();  }) });
            }
        }

        public void OnRightImageTapped(object tappedObject)
        {
            SelectedSectionCell = tappedObject as SectionCell;
            if (SelectedSectionCell == null)
            {
                return;
            }
            UpdateShareMenuItem();
            // The menu is shown only for visible cells, though the share entry has already been
            // adjusted.
            if (SelectedSectionCell.IsVisible)
            {
                MessagingCenter.Send<object, Message>(this, "message", new Message { Type = MessageType.Action, Title = SelectedSectionCell.Title, MenuItems = MenuItems });
            }
        }

        private void UpdateShareMenuItem()
        {
            // Code 3 marks the project share entry. It depends only on the project, so it is the
            // same for every cell: removed for demo or read-only projects and added otherwise.
            ImageMenuItem shareMenuItem = MenuItems.FirstOrDefault(item => item.Code == 3);
            if (shareMenuItem == null && !_project.IsDemo && !_project.IsReadOnly)
            {
                InsertShareItem();
            }
            else if (shareMenuItem != null)
            {
                if (_project.IsDemo || _project.IsReadOnly)
                {
                    MenuItems.Remove(shareMenuItem);
                }
            }
        }

        private void InsertShareItem()
        {
            if (LoggedInAccount.ShareGranted)
            {
                if (MenuItems != null && MenuItems.Count > 0)
                {
                    // Inserted at index 1, right after Edit, and only when the account has
                    // ShareGranted.
                    MenuItems.Insert(1, new ImageMenuItem { Image = "all_shareicon.png", Title = StringService.GetLocalizedString("all_share_project"), Command = new Command(async () => { await ShareProject(); }), Code = 3 });
                }
            }
        }

        private async System.Threading.Tasks.Task ShareProject()
        {
            // Shares the whole project, not the tapped section; the tapped cell only has to exist.
            if (SelectedSectionCell != null && _project != null)
            {
                TraceEvent("Sections -> Share Project", _project);
                await ShareHelper.Export(_project);
            }
        }

        async void Edit()
        {
            if (SelectedSectionCell != null)
            {
                TraceEvent("Sections -> Edit a section", SelectedSectionCell.DBEntity);
                if (!AboutToLeave) {
                    AboutToLeave = true;
                    // Opens the NewSection modal with the tapped section so it can be edited.
                    ServiceLocator.GetService<INavigationService>().NavigateModalAsync("NewSection", SelectedSectionCell.DBEntity);
                }
            }

        }

        private void Delete()
        {
            if (SelectedSectionCell != null)
            {
                // Asks for confirmation, with the section's uuid and name attached as message
                // properties.
                MessagingCenter.Send<object, Message>(this, "message", new Message {
                    Type = MessageType.Confirmation,
                    Text = StringService.GetLocalizedString("all_delete") + "  " + SelectedSectionCell.Title,    
                    Properties=new Dictionary<string, string>() {
                        { "uuid" , SelectedSectionCell.DBEntity.UUID },
                        { "name" , SelectedSectionCell.DBEntity.Name }
                    },
                    ConfirmAction = (arg) =>
                    {
                        TraceEvent("Sections -> Delete a section", SelectedSectionCell.DBEntity);
                        // Marks the section as deleted and commits; success broadcasts
                        // "i_update_data" and an information message.
                        if(DalServiceManager.MarkDeleted(SelectedSectionCell.DBEntity, commit: true))
                        {
                            MessagingCenter.Send<object, object>(this, "i_update_data", null);
                            MessagingCenter.Send<object, Message>(this, "message", new Message { Type = MessageType.Information, Text = StringService.GetLocalizedString("sections_deleted") });
                        }
                        else
                        {
                            MessagingCenter.Send<object, Message>(this, "message", new Message { Type = MessageType.Error, Text = StringService.GetLocalizedString("sections_deleted_failure") });
                        }
                    }
                });
            }
        }
    }

}
