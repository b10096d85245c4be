/*
 * Image editor display contract: open a picker or show a photo; it does not extend IPresenter.
 */
using Xamarin.Forms;

namespace Core.UI.Scene.EditImage
{
	public interface EditImageDisplayLogic
	{
        void DisplayImagePicker();
        void DisplayPhoto(ImageSource image);
    }
}
