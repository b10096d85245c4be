using Core.Utility.Custom;

namespace Core.UI.Scene.FeedbackForm
{
    /// <summary>
    /// Values of the feedback form: the text and whether the user wants to be contacted.
    /// </summary>
    public class FeedbackFormFields : ObservableObject
    {
        private string _userFeedback;
        private bool _isFeedbackFollowupEnabled;

        public string UserFeedback
        {
            get { return _userFeedback; }
            set { SetProperty(ref _userFeedback, value); }
        }

        public bool IsFeedbackFollowupEnabled
        {
            get { return _isFeedbackFollowupEnabled; }
            set { SetProperty(ref _isFeedbackFollowupEnabled, value); }
        }
    }
}
