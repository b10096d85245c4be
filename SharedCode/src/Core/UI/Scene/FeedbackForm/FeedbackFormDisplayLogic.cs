/*
 * Presenter contract for the feedback form, adding its bound field set to IPresenter.
 */
using SharedCode.UI.Models;

namespace Core.UI.Scene.FeedbackForm
{
    public interface FeedbackFormDisplayLogic : IPresenter
	{
		FeedbackFormFields Fields { get; set; }
	}
}
