/*
 * Presenter of the profile scene. Its constructor pulls the interactor out of the data passing
 * object, links it to this presenter and the router, and loads the profile. It then has the
 * interactor update the title, subtitle and bottom button. The page binds to FormFields and to the
 * commands, which go straight to the interactor. Images and the picker come back through
 * DisplayImage and DisplayImagePicker.
 */
using Core.Utility;
using Core.Utility.Custom.ImagePicker;
using SharedCode.UI.Models;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.MyProfile
{
    /// <summary>
    /// Binding context of the profile page. The router carries the interactor as its data store.
    /// </summary>
    public class MyProfilePresenter : DetailPresenterBase, MyProfileDisplayLogic
    {
        private MyProfileModel.MyProfileFormFields _formFields = new MyProfileModel.MyProfileFormFields();
        private Command _editProfileCommand;

        public MyProfileDataPassing DataPassing { get; set; }
        public MyProfileRoutingLogic Router { get; set; }
        public MyProfileInteractor Interactor { get; set; }

        /// <summary>
        /// The page the image picker is shown on; set by the page.
        /// </summary>
        public ContentPage ContextPage { get; set; }

        public MyProfilePresenter(MyProfileDataPassing dataPassing)
        {
            DataPassing = dataPassing;
            // Setup must run first, because InitUI calls the interactor that Setup assigns, and
            // LoadProfile fills FormFields before the bars are set.
            Setup();
            InitUI();
        }

        private void Setup()
        {
            Router = DataPassing as MyProfileRoutingLogic;
            // DataStore must be the concrete MyProfileInteractor, not just any data store, or
            // Interactor is null here.
            Interactor = DataPassing.DataStore as MyProfileInteractor;
            Interactor.Router = Router;
            Interactor.Presenter = this;
            Interactor.LoadProfile();
        }

        private void InitUI()
        {
            Interactor.UpdateTitle();
            Interactor.UpdateSubtitle();
            Interactor.UpdateBottomButton();
        }

        public MyProfileModel.MyProfileFormFields FormFields
        {
            get => _formFields;
            set
            {
                _formFields = value;
                OnPropertyChanged(nameof(FormFields));
            }
        }

        public void DisplayProfileInForm(MyProfileModel.MyProfileFormFields formFields)
        {
            FormFields = formFields;
        }

        public Command EditProfileCommand
        {
            get
            {
                // This command is made once and kept, unlike the other commands, which are new on
                // every read.
                return _editProfileCommand ?? (_editProfileCommand = new Command(() => Interactor?.EditProfile()));
            }
        }

        public Command ChangePasswordCommand => new Command(UpdatePassword);

        public Command SetPhotoCommand => new Command(() => Interactor?.SetPhoto());

        public void UpdatePassword()
        {
            Interactor?.ChangePassword();
        }

        public void DisplayImagePicker()
        {
            // With no page set, the picker is skipped, and the interactor's handler stays
            // subscribed until the next pick or Cancel.
            if (ContextPage == null)
            {
                return;
            }

            Device.BeginInvokeOnMainThread(async () =>
            {
                await ImagePicker.Instance().showImagePickerDialogAsync(ContextPage, true);
            });
        }

        public void DisplayImage(ImageSource image)
        {
            // Replaces only the image on the current form, keeping its other values.
            FormFields.ProfileImage = image;
        }

        /// <summary>
        /// The bottom button deletes the account.
        /// </summary>
        protected override void ExecuteBottomButtonCommand()
        {
            Interactor?.DeleteUser();
        }
    }
}
