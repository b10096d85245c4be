/*
 * Drives the sections list of one project. LoadData pulls the project's active sections into the
 * presenter's bound rows and sets whether the new-section button shows. Store changes on the
 * project's sections, pull-to-refresh and deletes all end in LoadData, while heartbeats refresh
 * only the row texts. A tap opens the section's sensor list with this page's mode, gradient and
 * origin, and the row menu offers edit, delete and a support request. IsDemoOrReadyOnly stops
 * changes to demo and read-only projects and tells the user why.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.Authentication.Model;
using Core.DAL.DBModel;
using Core.DAL.DBServices;
using Core.UI.Scene.NewSection;
using Core.UI.SyncTasks;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.DialogUtil;
using Core.Utility.Properties;
using Realms;
using SharedCode.UI.Models;
using SharedCode.UI.Scene.EditProfile;
using SharedCode.UI.Scene.ListSensors;
using SharedCode.UI.Utility;
using Xamarin.Forms;

namespace Core.UI.Scene.ListSections
{
    /// <summary>
    /// Interactor of the sections list of one project: opening a section's sensors, adding,
    /// editing and deleting sections, and the support request.
    /// </summary>
    public class ListSectionsInteractor : ListSectionsBusinessLogic, ListSectionsDataStore
    {
        /// <summary>
        /// Pins of the floor plan being edited, shared by the sensor list pages.
        /// </summary>
        public class FloorPlanSensors
        {
            public List<FloorPlanPin> SensorsPinned { get; set; } = new List<FloorPlanPin>();
        }

        /// <summary>
        /// A single static instance is shared by every interactor and page for the life of the app,
        /// so the pin list outlives any one sections page.
        /// </summary>
        public static FloorPlanSensors FloorPlanSensorsPinned { get; } = new FloorPlanSensors();

        #region variables
        private readonly DALServiceManager _dbwork = DALServiceManager.UISingleton();
        private IDisposable _dbSubscription;
        #endregion

        public ListSectionsInteractor()
        {
        }

        /// <summary>
        /// Opens the sections of the stored project with that UUID (e.g. from a notification).
        /// </summary>
        public ListSectionsInteractor(string projectUUID)
        {
            // A null or empty UUID leaves Project null, which keeps the new-section button hidden
            // and disabled.
            Project = string.IsNullOrEmpty(projectUUID) ? null : _dbwork.GetProjectByUUID(projectUUID);
        }

        #region VIP
        public ListSectionsRoutingLogic Router { get; set; }
        public ListSectionsDisplayLogic Presenter { get; set; }
        #endregion

        #region DataStore
        public Project Project { get; set; }
        public OpenType OpenFor { get; set; } = OpenType.List;
        public string NavigatedFrom { get; set; }
        public Gradient Gradient { get; set; }
        #endregion

        #region Load and display
        public void LoadData()
        {
            // Nothing loads before a presenter is linked, since both the rows and the button live
            // on it.
            if (Presenter == null)
            {
                return;
            }
            var sections = _dbwork.GetActiveSectionsByProject(Project)?.ToList() ?? new List<Section>();
            DataListHelper<Section, DisplayedSection>.DisplayItems(sections, Presenter.AllItems);
            RefreshDateUpdate();
            Presenter.SetListVisable(sections.Any());
            Presenter.SetIsButtonVisible(Project != null && !Project.IsArchived && OpenFor != OpenType.Selection);
        }

        public void RefreshDateUpdate()
        {
            if (Presenter?.AllItems == null)
            {
                return;
            }
            foreach (var item in Presenter.AllItems)
            {
                item.SetDisplayedValues();
            }
        }

        public async Task RefreshDataAsync()
        {
            // When logged out, the cloud sync is skipped and only the stored sections reload.
            if (!AppProperties.Instance().IsLoggedOut)
            {
                try
                {
                    await SyncCloudTaskManager.SyncProjects(true);
                }
                catch (Exception e)
                {
                    // A failed sync still shows what the store holds.
                    Logger.Debug(e);
                }
            }
            // Loading is posted to the main thread because LoadData changes bound rows after the
            // await.
            Device.BeginInvokeOnMainThread(LoadData);
        }

        public void MarkRead()
        {
            // The project is marked read only while it is still unread.
            if (Project != null && !Project.IsRead)
            {
                _dbwork.MarkRead(Project);
            }
        }
        #endregion

        #region Subscriptions
        public void SubscriptDBUpdate()
        {
            UnsubscripbDBUpdate();
            // Without a project or a sections collection, no subscription is made. An earlier one
            // is always disposed first, so at most one is active.
            if (Project?.Sections != null)
            {
                _dbSubscription = Project.Sections.SubscribeForNotifications((sender, changes, error) => LoadData());
            }
        }

        public void UnsubscripbDBUpdate()
        {
            _dbSubscription?.Dispose();
            _dbSubscription = null;
        }

        public void SubscriptHeartBeat()
        {
            // Heartbeats re-run every row's display on the main thread, so texts such as the last
            // update time keep up. UnsubscriptHeartBeat removes the subscription keyed by this
            // instance.
            MessagingCenter.Subscribe<HeartBeat>(this, "application_heartbeated", args => Device.BeginInvokeOnMainThread(RefreshDateUpdate));
        }

        public void UnsubscriptHeartBeat()
        {
            MessagingCenter.Unsubscribe<HeartBeat>(this, "application_heartbeated");
        }
        #endregion

        #region IInteractor
        public void UpdateTitle()
        {
            Presenter?.DisplayTitle(Project?.Name ?? string.Empty, true);
        }

        public void UpdateSubtitle()
        {
            Presenter?.DisplaySubtitle(OpenFor == OpenType.Selection
                ? StringService.GetLocalizedString("select_sensors_text")
                : StringService.GetLocalizedString("sections_title"));
        }

        public void UpdateBottomButton()
        {
            if (Presenter == null)
            {
                return;
            }
            Presenter.DisplayButtonText(StringService.GetLocalizedString("sections_new"));
            // Creating a section needs a logged-in user with edit permission and an existing,
            // unarchived project.
            Presenter.SetButtomButtonEnable(!AppProperties.Instance().IsLoggedOut
                && Account.Current.HasEditPermission
                && Project != null && !Project.IsArchived);
        }
        #endregion

        #region Actions
        public void Add()
        {
            if (IsDemoOrReadyOnly())
            {
                return;
            }
            DiagnosticTool.LogEvent(nameof(ListSectionsInteractor), "Sections -> Create a section");
            // Edit with no entity skips the demo and read-only check, so Add runs that check here
            // before opening the empty form.
            Edit();
        }

        public void Edit(Section dBEntity = null)
        {
            // Only edits of an existing section are checked here. A null entity means a new
            // section, which Add has already checked.
            if (dBEntity != null && IsDemoOrReadyOnly())
            {
                return;
            }
            Router?.RouteToNewSection(new NewSectionData
            {
                Project = Project,
                Section = dBEntity
            });
        }

        public void ClickOnItem(Section dBEntity)
        {
            if (dBEntity == null)
            {
                return;
            }
            // The section is marked read before its sensors open, which clears its unread mark on
            // the next display.
            if (!dBEntity.IsRead)
            {
                _dbwork.MarkRead(dBEntity);
            }
            // The sensor list inherits Selection mode; every other mode becomes List.
            Router?.RouteToListSensors(new ListSensorsInteractor
            {
                Section = dBEntity,
                OpenFor = OpenFor == OpenType.Selection ? OpenType.Selection : OpenType.List,
                Gradient = Gradient,
                NavigatedFrom = NavigatedFrom
            });
        }

        public void ClickOnMore(Section section)
        {
            if (section == null)
            {
                return;
            }
            // Edit and the support request are always offered, and delete only with edit rights.
            // The edit command itself checks for demo and read-only projects.
            var menus = new List<ImageMenuItem>
            {
                new ImageMenuItem
                {
                    Image = "all_editicongrey.png",
                    Title = StringService.GetLocalizedString("all_edit"),
                    Command = new Command(() => Edit(section)),
                    Code = 1
                }
            };
            if (Account.Current.EditGranted)
            {
                menus.Add(new ImageMenuItem
                {
                    Image = "all_deletegreyicon.png",
                    Title = StringService.GetLocalizedString("all_delete"),
                    Command = new Command(async () =>
                    {
                        // The delete item repeats the demo and read-only check before asking, so
                        // blocked projects never see the confirmation.
                        if (IsDemoOrReadyOnly())
                        {
                            return;
                        }
                        if (await Dialog.ConfirmAsync(null,
                            StringService.GetLocalizedString("all_delete") + "  " + section.Name,
                            StringService.GetLocalizedString("all_ok_uppercase"),
                            StringService.GetLocalizedString("all_cancel_uppercase")))
                        {
                            await DeleteAsync(section);
                        }
                    }),
                    Code = 2
                });
            }
            menus.Add(new ImageMenuItem
            {
                Image = "all_emailicon.png",
                Title = StringService.GetLocalizedString("all_support_request"),
                Command = new Command(() => Router?.DisplaySupportDialog(section.Name, section.UUID)),
                Code = 3
            });
            Presenter?.DisplayMoreMenu(section.Name, menus);
        }

        public Task DeleteAsync(Section SectionAllItems)
        {
            DiagnosticTool.LogEvent(nameof(ListSectionsInteractor), "Sections -> Delete a section");
            // On success, other screens are told through the "i_update_data" message, a success
            // note shows and the rows reload. The returned task is already complete.
            if (_dbwork.MarkDeleted(SectionAllItems, true))
            {
                MessagingCenter.Send<object, object>(this, "i_update_data", null);
                Presenter?.DisplaySuccess(StringService.GetLocalizedString("sections_deleted"));
                LoadData();
            }
            else
            {
                Presenter?.DisplayFailure(StringService.GetLocalizedString("sections_deleted_failure"));
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Demo projects are only for viewing; read-only (transferred) projects offer a request for
        /// access.
        /// </summary>
        public bool IsDemoOrReadyOnly()
        {
            // Demo projects show a view-only alert naming the project, and the action is blocked.
            if (Project?.IsDemo ?? false)
            {
                Presenter?.DisplayAlert(null, string.Format(StringService.GetLocalizedString("all_template_msg_only_for_view"), Project?.Name));
                return true;
            }

            if (Project?.IsReadOnly ?? false)
            {
                // The access dialog is posted to the main thread and not awaited. True is
                // therefore returned at once, and the caller stops before the user answers.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // The cancel label is passed as the first button and the request label as the
                    // second. Only a false result opens the access request for this project.
                    var cancel = await Dialog.ConfirmAsync(null,
                        StringService.GetLocalizedString("all_template_msg_project_read_only_request_access"),
                        StringService.GetLocalizedString("all_cancel_capital"),
                        StringService.GetLocalizedString("all_request_access"));
                    if (!cancel)
                    {
                        Router?.RouteToRequestAccess(new EditProfileInteractor
                        {
                            Project = Project,
                            IsRequestProjectAccess = true
                        });
                    }
                });
                return true;
            }

            return false;
        }
        #endregion
    }
}
