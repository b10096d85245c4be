/*
 * Lets the user pick which projects to transfer and then sends the chosen ones to the cloud. Rows
 * come from DalServiceManager.GetTransferProjectsResult and are rebuilt into MigrationProjectCell
 * items by ReloadViewData. The selection lives in MigrationProjectsUUID, a set of project UUIDs,
 * so it survives every rebuild. Row taps and the select-all action both update that set and keep
 * ActionTitle in step with it. Migrate passes the selected UUIDs to TransferProjectsSync, marks
 * the projects read-only when the reply contains "ok", picks the next page and starts a project
 * sync. The inherited AboutToLeave flag blocks a second navigation while one is in progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Core.Authentication.Model;
using Core.Authentication.CloudAuthenticationServices;
using Core.DAL.DBModel;
using Core.DAL.JsonModel;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.Messages;
using Core.Utility.Properties;
using Core.Utility.Services;
using Core.UI.Models;
using Core.UI.SyncTasks;
using Realms;
using SharedCode.UI.Scene.CompanySelection;
using Syncfusion.DataSource.Extensions;
using Xamarin.Forms;

namespace Core.UI.ViewModels
{
    public sealed class MigrationViewModel : ListViewModelBase<Project, MigrationProjectCell>, IGridCellWithLeftRightImagesAndTwoTitlesItemHost
    {
        #region Variables

        private const string select_all_text_key = "select_all_text";
        private const string unselect_all_text_key = "all_clear";
#pragma warning disable S3459 // Unassigned members should be removed
        /// <summary>
        /// Filled again by each call to IsAnyItemSelected, NoItemSelected or AllItemSelected with
        /// the cells whose UUID is in MigrationProjectsUUID. NavigateToNextPage reads it right
        /// after those checks.
        /// </summary>
        internal IList<MigrationProjectCell> CheckedProjectCell;
#pragma warning restore S3459 // Unassigned members should be removed
        /// <summary>
        /// Cells from the latest ReloadViewData, in DataList order. The same list object is passed
        /// to SetItems, and the selection checks count against it.
        /// </summary>
        private List<MigrationProjectCell> _originalMigrationProjectCells = new List<MigrationProjectCell>();
        /// <summary>
        /// The set ignores duplicate adds, so tapping a row and then using select-all cannot count
        /// a project twice.
        /// </summary>
        internal HashSet<string> MigrationProjectsUUID = new HashSet<string>();
        private string _actionTitle;
        public ICommand _selectAllCommand;

        #endregion Variables

        #region Constructor
        /// <summary>
        /// DataList must be assigned before ReloadViewData builds the cells. ActionTitle must start
        /// as the select-all text, because SelectAllProjects compares against that text to decide
        /// which way to toggle.
        /// </summary>
        public MigrationViewModel(ContentPage page) : base(page)
        {
            InitializeToolBar(Account.Current.CompanyName, false, false, null, false, LineBreakMode.TailTruncation, true);
            Subtitle = StringService.GetLocalizedString("transfer_projects_text");
            BottomButtonCommand = new Command(() =>
            {
                Migrate();
            });

            DataList = DalServiceManager.GetTransferProjectsResult();

            ReloadViewData();
            SelectAllCommand = new Command(() =>
            {
                SelectAllProjects();
            });
            ActionTitle = StringService.GetLocalizedString(select_all_text_key);
        }

        #endregion Constructor

        public string Title => Account.Current.CompanyName;
        public bool IsBackbuttonVisible => true;
        /// <summary>
        /// Android uses the Large named size; every other platform uses Subtitle.
        /// </summary>
        public double SubTitleFontSize => Device.RuntimePlatform == Device.Android ? Device.GetNamedSize(NamedSize.Large, typeof(Label)) : Device.GetNamedSize(NamedSize.Subtitle, typeof(Label));
        public bool IsRightActionMenuVisible => true;

        public string ActionTitle
        {
            get { return _actionTitle; }
            set
            {
                _actionTitle = value;
                OnPropertyChanged("ActionTitle");
            }
        }
        /// <summary>
        /// Each read of this property returns a new Command that runs the same toggle as
        /// SelectAllCommand.
        /// </summary>
        public ICommand RightActionCommand => new Command(async () =>
                                                 {
                                                     SelectAllProjects();
                                                 });

        public ICommand SideMenuTapCommand => new Command(async () =>
                                              {
                                                  await RouteBack();
                                              });

        public Color TitleColor => ThemeManager.Current.TitleColor;
        public Color CompanyLabelColor => Color.Green;

        public string LeftImageSource => "all_backbtn";

        #region Method

        /// <summary>
        /// Rebuilds every cell on each Realm change notification. The new cells take their checked
        /// state from MigrationProjectsUUID.
        /// </summary>
        protected override void LoadListAndSubscribeListUpdate()
        {
            // Casts DataList to a Realm query so that change notifications can be subscribed to.
            // The handle is kept in the base-class field subscriptionOnListUpdateInDB.
            subscriptionOnListUpdateInDB = (DataList as IQueryable<Project>)
                .SubscribeForNotifications((dbsender, changes, error) => { ReloadViewData(); });
        }

        /// <summary>
        /// Clears and refills the same list before calling SetItems, so an empty DataList still
        /// produces an empty view. Example: the set holds "a" and DataList yields a and b, so cell
        /// a comes back checked and cell b unchecked.
        /// </summary>
        protected override void ReloadViewData()
        {
            _originalMigrationProjectCells.Clear();
            if (DataList != null && DataList.ToList() != null && DataList.ToList().Count() > 0)
            {
                DataList.ToList().ForEach(project =>
                {
                    var cell = new MigrationProjectCell() { DBEntity = project };
                    cell.SetValues();
                    cell.IsChecked = MigrationProjectsUUID.Contains(project.UUID);
                    _originalMigrationProjectCells.Add(cell);
                });
            }
            SetItems(_originalMigrationProjectCells);
        }

        /// <summary>
        /// AboutToLeave is set before any logout step, so repeated taps do nothing until
        /// OnPageAppearing clears the flag again.
        /// </summary>
        public async Task Logout()
        {
            if (!AboutToLeave)
            {
                AboutToLeave = true;

                ServiceLocator.GetService<ICloudAuthenticationServiceManager>().LogoutSmartRockAsync();
                SyncDeviceInfoTaskManager.SyncDeviceInformation();
                ServiceLocator.GetService<INavigationService>().PushAsyncAsRoot("Main");
                MessagingCenter.Send<object, Message>(this, "message", new Message { Type = MessageType.Success, Text = StringService.GetLocalizedString("logout_success") });
            }
        }

        /// <summary>
        /// Marks the login as transferred before leaving. The sensor-type page is shown when no
        /// sensor type is set yet; otherwise the main page is shown.
        /// </summary>
        public async Task RouteBack()
        {
            AppProperties.Instance().IsLoginTransferred = true;

            if (AppProperties.Instance().SensorType == SensorTypeEnum.None)
            {
                ServiceLocator.GetService<INavigationService>().PushAsyncAsRoot("SelectSensorTypePage");
            }
            else
            {
                await ServiceLocator.GetService<INavigationService>().PushAsyncAsRoot("Main");
            }
        }

        public void NavigateToCompanySelection()
        {
            var _dataStore = new CompanySelectionInteractor() { NavigatedFrom = "Master" };
            CompanySelectionDataPassing _router = new CompanySelectionRouter { DataStore = _dataStore };
            ServiceLocator.GetService<INavigationService>().NavigateAsync("CompanySelectionPage", _router);
        }

        /// <summary>
        /// Toggles in the direction shown by ActionTitle. AllItems[i] is paired with projects[i],
        /// which relies on the cells being in DataList order, as ReloadViewData builds them.
        /// Example: with three projects and the select-all title, all three cells are checked,
        /// three UUIDs are added and the title switches to the clear text. With no projects, the
        /// else branch runs and its loop does nothing.
        /// </summary>
        internal void SelectAllProjects()
        {
            if (ActionTitle.Equals(StringService.GetLocalizedString(select_all_text_key)) && DataList.Count() > 0)
            {
                ActionTitle = StringService.GetLocalizedString(unselect_all_text_key);
                List<Project> projects = DataList.ToList();
                for (int i = 0; i < DataList.Count(); i++)
                {
                    AllItems[i].IsChecked = true;
                    MigrationProjectsUUID.Add(projects[i].UUID);
                }
            }
            else
            {
                ActionTitle = StringService.GetLocalizedString(select_all_text_key);
                List<Project> projects = DataList.ToList();
                for (int i = 0; i < DataList.Count(); i++)
                {
                    AllItems[i].IsChecked = false;
                    MigrationProjectsUUID.Remove(projects[i].UUID);
                }
            }
        }

        /// <summary>
        /// A failure in navigation or transfer is logged and AboutToLeave is cleared, so the bottom
        /// button can be tried again.
        /// </summary>
        internal async Task Migrate()
        {
            try
            {
                if (!AboutToLeave)
                {
                    AboutToLeave = true;

                    await NavigateToNextPage();
                }
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
                AboutToLeave = false;
            }
        }

        private async Task NavigateToNextPage()
        {
            bool proceed = false;
            IList<Project> projectsToMigrate = new List<Project>();
            if (!IsListEmpty())
            {
                // The first check covers a partial selection and the second covers a full one, so
                // together they mean at least one row is checked. Either check also refreshes
                // CheckedProjectCell before it is read.
                if (IsAnyItemSelected() || AllItemSelected())
                {
                    projectsToMigrate = CheckedProjectCell.Select(cell => cell.DBEntity).ToList();
                }
            }
            // With nothing selected, no server call is made and the flow goes on as a success.
            if (projectsToMigrate.Count == 0)
            {
                proceed = true;
            }
            else
            {
                IList<string> projectUUIDs = new List<string>();
                projectUUIDs = projectsToMigrate.Select(cell => cell.UUID).ToList();
                var response = (await SyncCloudTaskManager.TransferProjectsSync(new SyncTransferRequest
                {
                    Projectsuuid = projectUUIDs
                })).ToString();

                // Success is judged only by the reply text containing "ok", ignoring case. Only
                // then are the sent projects marked read-only locally.
                if (!string.Empty.Equals(response) && response.Contains("ok", StringComparison.OrdinalIgnoreCase))
                {
                    proceed = true;
                    DBMigrationTaskManager.SetProjectReadOnly(projectsToMigrate);
                }
            }

            if (proceed)
            {
                // This must run before IsLoginTransferred is set below. It sets the owner
                // notification only on the first transfer, for the owner role, in a company that
                // has only an owner.
                if (!AppProperties.Instance().IsLoginTransferred && Account.Current.Role == "owner" && AppProperties.Instance().CompanyHasOnlyOwner) {
                    AppProperties.Instance().OwnerShowNotification = true;
                }

                AppProperties.Instance().IsLoginTransferred = true;
                // A non-empty list goes to the main page and shows a message that depends on
                // whether any project was sent. An empty list takes the same route as RouteBack
                // and shows no message.
                if (!IsListEmpty())
                {
                    await ServiceLocator.GetService<INavigationService>().PushAsyncAsRoot("Main");
                    if (projectsToMigrate.Count == 0)
                    {
                        MessagingCenter.Send<object, Message>(this, "message", new Message { Type = MessageType.Success, Text = StringService.GetLocalizedString("migration_noprojectstransferred") });
                    }
                    else
                    {
                        MessagingCenter.Send<object, Message>(this, "message", new Message { Type = MessageType.Success, Text = StringService.GetLocalizedString("migration_projectstransferred") });
                    }
                }
                else
                {
                    if (AppProperties.Instance().SensorType == SensorTypeEnum.None)
                    {
                        ServiceLocator.GetService<INavigationService>().PushAsyncAsRoot("SelectSensorTypePage");
                    }
                    else
                    {
                        await ServiceLocator.GetService<INavigationService>().PushAsyncAsRoot("Main");
                    }
                }
                SyncCloudTaskManager.SyncProjects();
            }
            else
            {
                // On failure the guard is cleared so the user can retry, and error code 14 is
                // posted.
                AboutToLeave = false;
                MessagingCenter.Send<object, Message>(this, "message", new Message { Code = 14, Type = MessageType.Error });
            }
        }

        internal bool IsListEmpty()
        {
            return _originalMigrationProjectCells.Count == 0;
        }

        /// <summary>
        /// True only for a partial selection. Example: 5 cells with 2 checked gives true, while 0
        /// or 5 checked gives false.
        /// </summary>
        internal bool IsAnyItemSelected()
        {
            CheckedProjectCell = _originalMigrationProjectCells.Where(p => MigrationProjectsUUID.Contains(p.DBEntity.UUID)).ToList();
            return CheckedProjectCell != null && (CheckedProjectCell.Count > 0 && CheckedProjectCell.Count < _originalMigrationProjectCells.ToList().Count);
        }

        /// <summary>
        /// True only when the list has cells and none of them is checked.
        /// </summary>
        internal bool NoItemSelected()
        {
            CheckedProjectCell = _originalMigrationProjectCells.Where(p => MigrationProjectsUUID.Contains(p.DBEntity.UUID)).ToList();
            return CheckedProjectCell != null && (CheckedProjectCell.Count == 0 && _originalMigrationProjectCells.Count > 0);
        }

        /// <summary>
        /// True only when the list is non-empty and every cell is checked. OnRightImageTapped uses
        /// this to set ActionTitle.
        /// </summary>
        internal bool AllItemSelected()
        {
            CheckedProjectCell = _originalMigrationProjectCells.Where(p => MigrationProjectsUUID.Contains(p.DBEntity.UUID)).ToList();
            return CheckedProjectCell != null && CheckedProjectCell.Count > 0 && CheckedProjectCell.Count == _originalMigrationProjectCells.ToList().Count;
        }

        /// <summary>
        /// Keeps the cell, the UUID set and ActionTitle consistent after a tap. Owner and admin
        /// roles also get the bottom button's CanExecute re-evaluated.
        /// </summary>
        public void OnRightImageTapped(object tappedObject)
        {
            if (tappedObject == null)
                return;

            if (tappedObject is MigrationProjectCell item)
            {
                item.IsChecked = !item.IsChecked;
            }
            else
            {
                return;
            }

            if (item.IsChecked)
            {
                MigrationProjectsUUID.Add(item.DBEntity.UUID);
            }
            else
            {
                MigrationProjectsUUID.Remove(item.DBEntity.UUID);
            }

            if (AllItemSelected())
            {
                ActionTitle = StringService.GetLocalizedString(unselect_all_text_key);
            }
            else
            {
                ActionTitle = StringService.GetLocalizedString(select_all_text_key);
            }

            if (Account.Current.Role == "owner" || Account.Current.Role == "admin")
            {
                ((Command)BottomButtonCommand).ChangeCanExecute();
            }
        }

        /// <summary>
        /// A row selection from the base list is handled the same way as tapping its right image.
        /// </summary>
        public override void OpenSelectItemPage()
        {
            OnRightImageTapped(_selectedItem);
        }

        public override void Add()
        {
            //NoOp
        }

        #endregion Method

        #region Get Set
        /// <summary>
        /// The setter raises a change notification so a binding picks up the command assigned in
        /// the constructor.
        /// </summary>
        public ICommand SelectAllCommand
        {
            get { return _selectAllCommand; }
            set
            {
                _selectAllCommand = value;
                OnPropertyChanged("SelectAllCommand");
            }
        }

        #endregion
    }
}
