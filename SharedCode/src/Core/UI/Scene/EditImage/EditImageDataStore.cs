/*
 * State handed to the image editor: image bytes, a delete flag and a link, with change
 * notifications.
 */
using System.ComponentModel;

namespace Core.UI.Scene.EditImage
{
	public interface EditImageDataStore : INotifyPropertyChanged
    {
        byte[] ImageBytes  { get; set; }

        bool isToDelete { get; set; }

        string ImageLink { get; set; }

    }
}
