namespace Core.Authentication.Model
{
    /// <summary>
    /// The feedback form: the text, and whether the user may be contacted about it.
    /// </summary>
    public class FeedbackFormRequest
    {
        public string UserFeedback { get; set; }

        public bool IsFeedbackFollowupEnabled { get; set; }
    }
}
