namespace Core.Authentication.CloudAuthenticationServices
{
    using System.Threading.Tasks;
    using System.Threading;
    using Core.Authentication.Model;
    using Refit;

    /// <summary>
    /// To handle the feedback form operations.
    /// </summary>
    [Headers("Authorization: Bearer")]
    public interface IFeedbackFormApi
    {
        /// <summary>
        /// To request feedback form
        /// </summary>
        /// <param name="feedbackFormRequest">Feedback form details</param>
        /// <param name="cancellationToken">To cancel the request</param>
        /// <returns>Success or failure response</returns>
        [Post("/backend/api/platform/submit-feedback/")]
        Task<string> RequestFeedbackForm(FeedbackFormRequest feedbackFormRequest, CancellationToken cancellationToken = new CancellationToken());
    }
}
