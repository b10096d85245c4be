/*
 * Holds the single email string, VerifyEmail, passed into the feedback form.
 */
namespace Core.UI.Scene.FeedbackForm
{
	public interface FeedbackFormDataStore
	{
        string VerifyEmail { get; set; }

	}
}
