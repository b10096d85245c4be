using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Core.Utility.Custom.ImagePicker
{
    /// <summary>
    /// Lets the user take or choose a photo (or delete the current one) and raises ImagePicked
    /// with the result. The photo itself comes from the platform through FuncTakePhoto and
    /// FuncPickPhoto; an option whose delegate is not set is not offered. One shared instance
    /// serves the whole app, so pages subscribe to ImagePicked only while they are shown.
    /// </summary>
    public class ImagePicker
    {
        #region Platform
        /// <summary>
        /// Takes a photo with the camera; null when the user cancels.
        /// </summary>
        public static Func<Task<Stream>> FuncTakePhoto;

        /// <summary>
        /// Lets the user choose a photo from the phone; null when the user cancels.
        /// </summary>
        public static Func<Task<Stream>> FuncPickPhoto;
        #endregion

        static ImagePicker _instance;
        static readonly object _lockObj = new object();

        public event EventHandler<ImagePickedEventArgs> ImagePicked;

        private ImagePicker()
        {
        }

        public static ImagePicker Instance()
        {
            lock (_lockObj)
            {
                return _instance ?? (_instance = new ImagePicker());
            }
        }

        /// <summary>
        /// Shows the choices as an action sheet on page; hasDelete adds the delete choice.
        /// </summary>
        public async Task showImagePickerDialogAsync(ContentPage page, bool hasDelete = false)
        {
            var takePhoto = StringService.GetLocalizedString("image_picker_take_photo");
            var choosePhoto = StringService.GetLocalizedString("image_picker_choose_photo");
            var delete = StringService.GetLocalizedString("all_delete");

            var choices = new List<string>();
            if (FuncTakePhoto != null)
            {
                choices.Add(takePhoto);
            }
            if (FuncPickPhoto != null)
            {
                choices.Add(choosePhoto);
            }

            var choice = await page.DisplayActionSheet(
                StringService.GetLocalizedString("all_image"),
                StringService.GetLocalizedString("all_cancel_capital"),
                hasDelete ? delete : null,
                choices.ToArray());

            if (choice == null)
            {
                return;
            }

            if (hasDelete && choice == delete)
            {
                ImagePicked?.Invoke(this, new ImagePickedEventArgs { IsToDelete = true });
                return;
            }

            Stream photo = null;
            if (choice == takePhoto && await DevicePermissionManager.CheckCameraPermissions())
            {
                photo = await FuncTakePhoto();
            }
            else if (choice == choosePhoto && await DevicePermissionManager.CheckPhotosPermissions())
            {
                photo = await FuncPickPhoto();
            }

            if (photo == null)
            {
                return;
            }

            using (photo)
            using (var bytes = new MemoryStream())
            {
                await photo.CopyToAsync(bytes);
                ImagePicked?.Invoke(this, new ImagePickedEventArgs { ImageBytes = bytes.ToArray() });
            }
        }
    }
}
