/*
 * Binds the feedback form to its interactor, which comes from the data passing object's data store
 * rather than being created here. Presenter and router are wired in before Setup runs. If the
 * store is not the business logic, nothing is set up and submitting does nothing.
 */
using SharedCode.UI.Models;
using Xamarin.Forms;

namespace Core.UI.Scene.FeedbackForm
{
    /// <summary>
    /// Presenter of the feedback form.
    /// </summary>
    public class FeedbackFormPresenter : PresenterBase, FeedbackFormDisplayLogic
    {
        private FeedbackFormFields _fields = new FeedbackFormFields();

        public FeedbackFormBusinessLogic Interactor { get; private set; }

        public FeedbackFormPresenter(FeedbackFormDataPassing dataPassing)
        {
            Interactor = dataPassing?.DataStore as FeedbackFormBusinessLogic;
            if (Interactor != null)
            {
                Interactor.Presenter = this;
                Interactor.Router = dataPassing as FeedbackFormRoutingLogic;
                Interactor.Setup();
            }
        }

        public FeedbackFormFields Fields
        {
            get { return _fields; }
            set { SetProperty(ref _fields, value); }
        }

        /// <summary>
        /// Each get builds a new command that flips the follow-up flag on the current fields.
        /// </summary>
        public Command FeedbackFollowupCommand => new Command(() =>
        {
            if (Fields != null)
            {
                Fields.IsFeedbackFollowupEnabled = !Fields.IsFeedbackFollowupEnabled;
            }
        });

        public Command SubmitFeedbackCommand => new Command(() => Interactor?.SubmitFeedbackForm());
    }
}
