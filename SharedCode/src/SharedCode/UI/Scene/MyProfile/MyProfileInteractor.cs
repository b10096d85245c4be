/*
 * Business logic of the profile scene, wired to its presenter and router by the presenter's
 * constructor. LoadProfile copies the current account into the presenter's form, then loads the
 * photo in the background and falls back to the account's avatar. Photo changes go through the
 * shared image picker, whose event is subscribed for one pick at a time and dropped on cancel.
 * Account deletion asks for confirmation and calls the cloud task. Only after that succeeds does
 * it clear the local photo and log out, then return to login.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Core.Authentication.CloudAuthenticationServices;
using Core.Authentication.Model;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.Custom.ImagePicker;
using Core.Utility.Properties;
using Core.Utility.Services;
using SharedCode.UI.Scene.ChangePassword;
using SharedCode.UI.Scene.EditProfile;
using SharedCode.UI.Scene.LoginAccount;
using SmartRock.SyncTasks;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.MyProfile
{
    /// <summary>
    /// Business logic and data store of the profile scene: shows the signed-in user, keeps the
    /// profile photo on the device and deletes the account.
    /// </summary>
    public class MyProfileInteractor : ObservableObject, MyProfileBusinessLogic, MyProfileDataStore
    {
        public MyProfileInteractor()
        {
        }

        public MyProfileDisplayLogic Presenter { get; set; }

        public MyProfileRoutingLogic Router { get; set; }

        public Account account { get; set; }

        /// <summary>
        /// One photo per user, in the app's image folder.
        /// </summary>
        private string PhotoFileName => "profile_" + (account?.UUID ?? "anonymous") + ".jpg";

        public void LoadProfile()
        {
            // The current account is re-read each time, so an edit made on another page shows up.
            account = Account.Current;
            // Without a presenter form, nothing is filled and the photo is not loaded.
            var form = Presenter?.FormFields;
            if (form == null)
            {
                return;
            }

            form.FirstName = account.FirstName ?? string.Empty;
            form.LastName = account.LastName ?? string.Empty;
            // The first and last names are joined and trimmed, so with only a first name the
            // result is that name alone. When both are empty, it falls back to the user name.
            var fullName = (form.FirstName + " " + form.LastName).Trim();
            form.FullName = string.IsNullOrEmpty(fullName) ? account.UserName : fullName;
            form.UserName = account.UserName;
            form.CompanyName = account.CompanyName;
            form.Role = account.Role;

            Presenter.DisplayProfileInForm(form);
            // This is async void and not awaited, so the form shows at once and the photo arrives
            // later. Its errors are caught inside.
            LoadPhotoAsync();
        }

        private async void LoadPhotoAsync()
        {
            try
            {
                // A missing file, empty bytes or any exception all fall through to the avatar
                // below.
                if (await FileManager.IsImageExistInSmartRockAsync(PhotoFileName))
                {
                    var bytes = await FileManager.GetImageByteFromSmartRockAsync(PhotoFileName);
                    if (bytes != null && bytes.Length > 0)
                    {
                        // The bytes are captured, so the factory can open a fresh stream each time
                        // the image source is read.
                        Presenter?.DisplayImage(ImageSource.FromStream(() => new MemoryStream(bytes)));
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
            }

            Presenter?.DisplayImage(account.GetAvatarImageSource());
        }

        /// <summary>
        /// Opens the picker; the handler removes itself, so each call handles one pick.
        /// </summary>
        public void SetPhoto()
        {
            // Removing first keeps at most one subscription from this instance when SetPhoto is
            // called twice.
            ImagePicker.Instance().ImagePicked -= ImagePicker_ImagePicked;
            ImagePicker.Instance().ImagePicked += ImagePicker_ImagePicked;
            Presenter?.DisplayImagePicker();
        }

        private async void ImagePicker_ImagePicked(object sender, ImagePickedEventArgs e)
        {
            ImagePicker.Instance().ImagePicked -= ImagePicker_ImagePicked;

            // Deleting shows the account's avatar, the same as when no photo file has been saved.
            if (e.IsToDelete)
            {
                await FileManager.DeleteImageFromSmartRockAsync(PhotoFileName);
                Presenter?.DisplayImage(account.GetAvatarImageSource());
                return;
            }

            // An empty pick leaves the current photo in place.
            if (e.ImageBytes == null || e.ImageBytes.Length == 0)
            {
                return;
            }

            var bytes = e.ImageBytes;
            var file = await FileManager.SaveImageToSmartRockAsync(bytes, PhotoFileName);
            // A null file means the save failed, and the old photo stays on screen.
            if (file == null)
            {
                Presenter?.DisplayFailure(StringService.GetLocalizedString("all_image_save_failed"));
                return;
            }

            Presenter?.DisplayImage(ImageSource.FromStream(() => new MemoryStream(bytes)));
        }

        public void Cancel()
        {
            // A pick that finishes after leaving no longer reaches this interactor.
            ImagePicker.Instance().ImagePicked -= ImagePicker_ImagePicked;
            Router?.RouteBack();
        }

        /// <summary>
        /// Asks first; after the cloud deletes the account the app is logged out and the login
        /// page is shown.
        /// </summary>
        public async void DeleteUser()
        {
            if (Presenter == null)
            {
                return;
            }

            var confirmed = await Presenter.DisplayConfirmationAsync(
                StringService.GetLocalizedString("my_profile_delete_account"),
                StringService.GetLocalizedString("my_profile_delete_account_confirmation"));
            if (!confirmed)
            {
                return;
            }

            // Both an exception and a null result count as failure, and nothing local is cleared
            // in that case.
            object result = null;
            try
            {
                result = await DeleteUserTaskManager.DeleteUser();
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
            }

            if (result == null)
            {
                Presenter.DisplayFailure(StringService.GetLocalizedString("my_profile_delete_account_failure"));
                return;
            }

            // Local data goes only after the cloud delete has succeeded: first the photo file,
            // then the login flags, then every cloud session, whose logout is not awaited.
            await FileManager.DeleteImageFromSmartRockAsync(PhotoFileName);

            AppProperties.Instance().IsLoginShow = true;
            AppProperties.Instance().IsLoggedOut = true;
            ServiceLocator.GetService<ICloudAuthenticationServiceManager>().LogoutEverythingAsync();

            Presenter.DisplaySuccess(StringService.GetLocalizedString("my_profile_delete_account_success"));
            LoginAccountPage.Navigate();
        }

        public void EditProfile()
        {
            // No account is passed: the edit page then keeps this router and loads the current
            // account itself.
            EditProfileDataStore nextDataStore = new EditProfileInteractor();
            Router?.RouteToEditProfile(nextDataStore);
        }

        public void ChangePassword()
        {
            // The stored account is used, with the current one as a fallback when LoadProfile
            // never set it.
            ChangePasswordDataStore nextDataStore = new ChangePasswordInteractor
            {
                account = account ?? Account.Current
            };
            Router?.RouteToChangePassword(nextDataStore);
        }

        #region IDetailInteractor
        public void WatchFormUpdate()
        {
        }

        public void UnWatchFormUpdate()
        {
        }

        public void ChangeOptionalSettingsVisible()
        {
        }

        public void UpdateTitle()
        {
            Presenter?.DisplayTitle(StringService.GetLocalizedString("my_profile_title"), false);
        }

        public void UpdateSubtitle()
        {
            // The subtitle is only set when a company name exists, so an empty name leaves any
            // earlier subtitle as it was.
            var company = (account ?? Account.Current).CompanyName;
            if (!string.IsNullOrEmpty(company))
            {
                Presenter?.DisplaySubtitle(company, false);
            }
        }

        public void UpdateBottomButton()
        {
            Presenter?.DisplayButtonText(StringService.GetLocalizedString("my_profile_delete_account"));
            // Deleting needs a signed-in, non-guest account.
            Presenter?.SetButtomButtonEnable(!AppProperties.Instance().IsLoggedOut && !(account ?? Account.Current).IsAnonymous);
        }
        #endregion
    }
}
