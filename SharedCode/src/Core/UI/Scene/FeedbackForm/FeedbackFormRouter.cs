using Xamarin.Forms;
using FeedbackFormPage = SharedCode.UI.Scene.FeedbackForm.FeedbackFormPage;

namespace Core.UI.Scene.FeedbackForm
{
    /// <summary>
    /// Navigation of the feedback form, which is shown modally over the current page.
    /// </summary>
    public class FeedbackFormRouter : FeedbackFormRoutingLogic, FeedbackFormDataPassing
    {
        public FeedbackFormDataStore DataStore { get; set; }
        public ContentPage ScenePage { get; set; }

        public void RouteBack()
        {
            ScenePage?.Navigation.PopModalAsync();
        }

        /// <summary>
        /// Opens the form (asking for feedback) over the page on top of the app.
        /// </summary>
        public static void ShowCustomerFeedback()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var page = new FeedbackFormPage(new FeedbackFormRouter
                {
                    DataStore = new FeedbackFormInteractor()
                });
                var navigation = Application.Current?.MainPage?.Navigation;
                if (navigation != null)
                {
                    await navigation.PushModalAsync(new NavigationPage(page), true);
                }
            });
        }
    }
}
