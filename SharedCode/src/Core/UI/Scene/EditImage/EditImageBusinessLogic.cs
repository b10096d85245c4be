/*
 * Interactor contract for the image editor: set or load a photo, and complete.
 */
namespace Core.UI.Scene.EditImage
{
	public interface EditImageBusinessLogic
	{
        EditImageDisplayLogic Presenter { get; set; }
        EditImageRoutingLogic Router { get; set; }
		void SetPhoto();
		void LoadPhoto();
        void Complete();
	}
}
