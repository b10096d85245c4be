/*
 * Extends the data passing contract rather than IRouter, so it declares its own RouteBack.
 */
namespace Core.UI.Scene.EditImage
{
	public interface EditImageRoutingLogic : EditImageDataPassing
	{
		void RouteBack ();
	}
}
