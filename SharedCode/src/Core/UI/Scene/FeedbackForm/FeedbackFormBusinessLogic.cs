/*
 * Interactor contract for the feedback form, holding its presenter and router, with setup and
 * submit actions.
 */
namespace Core.UI.Scene.FeedbackForm
{
	public interface FeedbackFormBusinessLogic
	{
        FeedbackFormDisplayLogic Presenter { get; set; }
		FeedbackFormRoutingLogic Router { get; set; }

        void Setup ();

        void SubmitFeedbackForm ();
    }
}
