/*
 * Drives the create-or-edit form for a Project. The constructor picks the mode from whether a
 * project is passed, SaveData writes Entity under a shared database lock, and SaveAsync acts on
 * the result. After a successful save it broadcasts "i_update_data", shows a localized message and
 * navigates; a newly created project leads on to the "Sections" page.
 */
using Core.DAL.DBModel;
using Core.Utility;
using Core.Utility.Messages;
using Core.Utility.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Core.UI.ViewModels
{
    public class NewProjectViewModel : DetailViewModelBase<Project>
    {
        /// <summary>
        /// A non-null project means edit mode and null means create mode. Both branches set Entity,
        /// OriginalEntity and OpenPageFor before SaveData or Project are used.
        /// </summary>
        public NewProjectViewModel(Project project, ContentPage page)
            :base(page)
        {
            if (project != null)
            {
                OriginalEntity = project;
                Entity = new Project();
                // Edits are made on this fresh instance rather than on the passed project, which
                // stays as OriginalEntity for the update call.
                VersusTool<Project, Project>.CopyPrimitiveFields(project, Entity);
                OpenPageFor = DetailPageOpenType.Edit;
                InitializeToolBar(StringService.GetLocalizedString("new_project_title_edit"));
                IsOptionalSettingsVisible = true;
                ButtonText = StringService.GetLocalizedString("save_text");
            }
            else
            {
                Entity = new Project();
                // The baseline shares Entity's UUID, so both objects carry one identifier even
                // though nothing has been stored yet.
                OriginalEntity = new Project() { UUID = Entity.UUID };
                OpenPageFor = DetailPageOpenType.Create;
                InitializeToolBar(StringService.GetLocalizedString("new_project_title_new"));
                ButtonText = StringService.GetLocalizedString("save_text");
            }
        }

        /// <summary>
        /// Returns Entity only when editing; a project still being created yields null.
        /// </summary>
        protected override Project Project
        {
            get
            {
                if (OpenPageFor == DetailPageOpenType.Edit)
                    return Entity;
                else
                    return null;
            }
        }

        public bool SaveData()
        {
            bool result = false;
            // The shared DBLocker serializes this add or update with other code that takes the
            // same lock.
            lock (ThreadResourceManager.DBLocker)
            {
                if (OpenPageFor == DetailPageOpenType.Create)
                    result = DalServiceManager.Add(Entity);
                else
                    result = DalServiceManager.Update(Entity, OriginalEntity);
            }

            return result;
        }

        public async override Task SaveAsync()
        {

            await DiagnosticTool.IsEnabledAsync();
            // When this is false, only the failure message is sent: there is no update broadcast
            // and no navigation.
            if (SaveData())
            {
                MessagingCenter.Send<object, object>(this, "i_update_data", null);
                if (OpenPageFor == DetailPageOpenType.Create)
                {
                    MessagingCenter.Send<object, Message>(this, "message", new Message { Type = MessageType.INFO, Text = StringService.GetLocalizedString("new_project_add_success") });
                    // Leaves the form first, then opens the Sections page with the newly added
                    // project as its argument.
                    ServiceLocator.GetService<INavigationService>().GoBack();
                    await ServiceLocator
                       .GetService<INavigationService>()
                       .NavigateAsync("Sections", Entity);
                }
                else
                {
                    ServiceLocator.GetService<INavigationService>().GoBack();
                    MessagingCenter.Send<object, Message>(this, "message", new Message { Type = MessageType.INFO, Text = StringService.GetLocalizedString("new_project_update_success") });
                }
            }
            else
            {
                MessagingCenter.Send<object, Message>(this, "message", new Message { Type = MessageType.INFO, Text = StringService.GetLocalizedString("all_image_save_failed") });
            }
        }

        public string Address
        {
            get { return Entity.LocationAddress; }
            set
            {
                Entity.LocationAddress = value;
                OnPropertyChanged("Address");
                ReEvaluateExecutionOfCommands();
            }
        }
        private string _buttonText;
        public string ButtonText
        {
            get
            {
                return _buttonText;
            }
            set
            {
                _buttonText = value;
                OnPropertyChanged(nameof(ButtonText));
            }
        }
    }
}
