using System.IO;
using Core.Utility;
using Core.Utility.Custom.ImagePicker;
using Core.Utility.Properties;
using Xamarin.Forms;

namespace Core.UI.Scene.EditImage
{
    /// <summary>
    /// Interactor of the photo viewer: shows the photo of the data store (a section or sensor
    /// form) and lets the user replace or delete it; the result is written back to the store.
    /// </summary>
    public class EditImageInteractor : EditImageBusinessLogic
    {
        private readonly EditImageDataStore _dataStore;

        public EditImageInteractor(EditImageDataStore dataStore)
        {
            _dataStore = dataStore;
        }

        public EditImageDisplayLogic Presenter { get; set; }
        public EditImageRoutingLogic Router { get; set; }

        /// <summary>
        /// Shows the picked or stored bytes, else the uploaded photo by its link, else nothing.
        /// </summary>
        public void LoadPhoto()
        {
            if (_dataStore == null || _dataStore.isToDelete)
            {
                Presenter?.DisplayPhoto(null);
                return;
            }
            var bytes = _dataStore.ImageBytes;
            if (bytes != null && bytes.Length > 0)
            {
                Presenter?.DisplayPhoto(ImageSource.FromStream(() => new MemoryStream(bytes)));
            }
            else if (!string.IsNullOrEmpty(_dataStore.ImageLink))
            {
                Presenter?.DisplayPhoto(ImageSource.FromUri(new System.Uri(PropertyGenerator.GetAzureImageURI(_dataStore.ImageLink))));
            }
            else
            {
                Presenter?.DisplayPhoto(null);
            }
        }

        public void SetPhoto()
        {
            ImagePicker.Instance().ImagePicked -= ImagePicker_ImagePicked;
            ImagePicker.Instance().ImagePicked += ImagePicker_ImagePicked;
            Presenter?.DisplayImagePicker();
        }

        private void ImagePicker_ImagePicked(object sender, ImagePickedEventArgs e)
        {
            ImagePicker.Instance().ImagePicked -= ImagePicker_ImagePicked;
            if (_dataStore == null)
            {
                return;
            }
            if (e.IsToDelete || e.IsToClear)
            {
                _dataStore.ImageBytes = null;
                _dataStore.ImageLink = null;
                _dataStore.isToDelete = true;
                Complete();
                return;
            }
            if (e.ImageBytes != null)
            {
                _dataStore.isToDelete = false;
                _dataStore.ImageBytes = e.ImageBytes;
                LoadPhoto();
            }
        }

        /// <summary>
        /// Leaves the viewer; the data store already holds the result.
        /// </summary>
        public void Complete()
        {
            ImagePicker.Instance().ImagePicked -= ImagePicker_ImagePicked;
            Router?.RouteBack();
        }
    }
}
