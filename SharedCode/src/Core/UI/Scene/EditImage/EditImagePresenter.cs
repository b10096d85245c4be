/*
 * Backs the photo viewer page. The constructor builds an interactor from the router's data store,
 * wires itself and the router into it, and asks it to load the photo. The image reaches the
 * bindable ImageIcon through DisplayPhoto. The picker opens only when the router has a page to
 * show it over, and the back button hands completion to the interactor.
 */
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.Custom.ImagePicker;
using Xamarin.Forms;

namespace Core.UI.Scene.EditImage
{
    /// <summary>
    /// Presenter of the photo viewer; the page binds to HeaderText and ImageIcon.
    /// </summary>
    public class EditImagePresenter : ObservableObject, EditImageDisplayLogic
    {
        private ImageSource _imageIcon;
        private readonly EditImageRouter _router;

        public EditImageBusinessLogic Interactor { get; private set; }

        public EditImagePresenter(EditImageRouter router)
        {
            _router = router;
            // A null router gives the interactor a null data store.
            Interactor = new EditImageInteractor(router?.DataStore)
            {
                Presenter = this,
                Router = router
            };
            Interactor.LoadPhoto();
        }

        public string HeaderText => StringService.GetLocalizedString("all_image");

        public ImageSource ImageIcon
        {
            get { return _imageIcon; }
            set { SetProperty(ref _imageIcon, value); }
        }

        public void DisplayPhoto(ImageSource image)
        {
            ImageIcon = image;
        }

        /// <summary>
        /// Take a photo, choose one, or delete the current one.
        /// </summary>
        public void DisplayImagePicker()
        {
            if (_router?.ScenePage != null)
            {
                ImagePicker.Instance().showImagePickerDialogAsync(_router.ScenePage, true);
            }
        }

        public void BackButtonPressed()
        {
            Interactor?.Complete();
        }
    }
}
