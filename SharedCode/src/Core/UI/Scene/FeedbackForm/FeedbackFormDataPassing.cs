/*
 * Exposes the feedback form's data store so it can be read or replaced.
 */
namespace Core.UI.Scene.FeedbackForm
{
	public interface FeedbackFormDataPassing
	{
        FeedbackFormDataStore DataStore { get; set; }

	}
}
