/*
 * Feedback form routing: back navigation, plus the scene's Xamarin.Forms ContentPage.
 */
using SharedCode.UI.Models;
using Xamarin.Forms;

namespace Core.UI.Scene.FeedbackForm
{
    public interface FeedbackFormRoutingLogic : IRouter
    {
        ContentPage ScenePage { get; set; }
	}
}
