/*
 * Drives the create-or-edit form for a Section that belongs to a Project. One constructor starts a
 * blank section for a given project, and the other edits a copy of an existing section. SaveData
 * adds the section to its project or updates it against OriginalEntity under the shared database
 * lock. SaveAsync stores that outcome in IsDataSaved before messaging and navigating. Images
 * picked in the form are wrapped into the section's Image, and after a successful save any image
 * is handed to AzureImageUpladingTaskManager.UploadImage.
 */
using Core.DAL.DBModel;
using Core.UI.SyncTasks;
using Core.UI.ViewModels;
using Core.Utility;
using Core.Utility.Custom.ImagePicker;
using Core.Utility.Messages;
using Core.Utility.Services;
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Core.UI.ViewModels
{
    public class NewSectionViewModel : DetailViewModelBase<Section>
    {
        /// <summary>
        /// The owning project is passed in directly for a new section and taken from
        /// section.Project when editing. It is the add target and is returned by Project.
        /// </summary>
        private Project _project;
        public NewSectionViewModel(Page page, ImagePickerView imagePickerView, Project project)
            : base(page)
        {
            ImagePickerView = imagePickerView;
            _project = project;
            Entity = new Section();
            // The create-mode baseline shares the new section's UUID.
            OriginalEntity = new Section() { UUID = Entity.UUID };
            OpenPageFor = DetailPageOpenType.Create;
            InitializeToolBar(StringService.GetLocalizedString("new_section_title_new"));
            ButtonText = StringService.GetLocalizedString("save_text");
            TextAddImage = StringService.GetLocalizedString("new_section_set_photo");
        }
        public NewSectionViewModel(Page page, ImagePickerView imagePickerView, Section section)
            : base(page)
        {
            ImagePickerView = imagePickerView;
            OriginalEntity = section;
            _project = section.Project;
            // The form edits a copy, and the passed section is kept as OriginalEntity for Update.
            Entity = section.Copy();
            TextAddImage = StringService.GetLocalizedString("new_section_set_photo");
            OpenPageFor = DetailPageOpenType.Edit;
            IsOptionalSettingsVisible = true;
            InitializeToolBar(StringService.GetLocalizedString("new_section_title_edit"));
            ButtonText = StringService.GetLocalizedString("save_text");
            // This is started without await, so the constructor returns before the image load
            // finishes.
            LoadImageAsync();
        }

        protected override Project Project
        {
            get
            {
                return _project;
            }
        }

        public bool SaveData()
        {
            bool result = false;
            // Create mode attaches the section to _project, while edit mode updates Entity against
            // the original. Both run under DBLocker.
            lock (ThreadResourceManager.DBLocker)
            {
                if (OpenPageFor == DetailPageOpenType.Create)
                    result = DalServiceManager.AddSectionToProject(Entity, _project);
                else
                    result = DalServiceManager.Update(Entity, OriginalEntity);
            }
            return result;
        }

        public async override Task SaveAsync()
        {
            // The result is kept in IsDataSaved as well as driving the branches below.
            IsDataSaved = SaveData();
            if (IsDataSaved)
            {

                MessagingCenter.Send<object, object>(this, "i_update_data", null);
                if (OpenPageFor == DetailPageOpenType.Create)
                {
                    MessagingCenter.Send<object, Message>(this, "message", new Message { Type = MessageType.INFO, Text = StringService.GetLocalizedString("new_section_add_success") });
                    // Closes the form first, then opens the Sensors page for the new section.
                    await ServiceLocator
                       .GetService<INavigationService>()
                              .GoBack();
                       await ServiceLocator
                       .GetService<INavigationService>()
                       .NavigateAsync("Sensors", Entity);
                }
                else
                {
                    MessagingCenter.Send<object, Message>(this, "message", new Message { Type = MessageType.INFO, Text = StringService.GetLocalizedString("new_section_update_success") });
                    await ServiceLocator
                       .GetService<INavigationService>()
                              .GoBack();
                }

                // Runs after navigation in both create and edit mode, whenever the section holds
                // an image.
                if (Entity.Image != null)
                    AzureImageUpladingTaskManager.UploadImage(Entity.Image, true);
            }
            else
            {
                MessagingCenter.Send<object, Message>(this, "message", new Message { Type = MessageType.ERROR, Text = StringService.GetLocalizedString("all_save_fail") });
            }
        }

        public string Comment
        {
            get { return Entity.Comment; }
            set
            {
                Entity.Comment = value;
                OnPropertyChanged("Comment");
                ReEvaluateExecutionOfCommands();
            }
        }
        /// <summary>
        /// A non-null value becomes a new LocalImage on Entity, while null removes the picture by
        /// clearing both ImageLink and Image. The base property is then set and commands are
        /// re-evaluated, so command availability reflects the new image state.
        /// </summary>
        public override byte[] PickedImageBytes
        {
            get => base.PickedImageBytes;
            set
            {
                if (value != null)
                {
                    Entity.Image = new LocalImage
                    {
                        ImageBytes = value
                    };
                }
                else
                {
                    Entity.ImageLink = string.Empty;
                    Entity.Image = null;
                }
                base.PickedImageBytes = value;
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
