/*
 * Sends the feedback form's text to the cloud through the feedback task manager and reports the
 * outcome through the presenter. SubmitFeedbackForm reads the presenter's form, which Setup
 * replaces with an empty one, and closes the screen only on success.
 */
using System;
using Core.Authentication.Model;
using Core.Utility;
using Core.Utility.Exceptions;
using SharedCode.UI.SyncTasks;

namespace Core.UI.Scene.FeedbackForm
{
    /// <summary>
    /// Interactor of the feedback form: sends the user's feedback to the cloud.
    /// </summary>
    public class FeedbackFormInteractor : FeedbackFormBusinessLogic, FeedbackFormDataStore
    {
        public FeedbackFormDisplayLogic Presenter { get; set; }
        public FeedbackFormRoutingLogic Router { get; set; }

        /// <summary>
        /// E-mail address the follow-up goes to: the logged-in user's.
        /// </summary>
        public string VerifyEmail { get; set; }

        public void Setup()
        {
            // A follow-up address set before Setup is kept; only a null one is filled from the
            // current account's user name.
            VerifyEmail = VerifyEmail ?? Account.Current.UserName;
            if (Presenter == null)
            {
                return;
            }
            Presenter.DisplayTitle(StringService.GetLocalizedString("feedback_form_title"));
            Presenter.Fields = new FeedbackFormFields();
        }

        /// <summary>
        /// Sends the form and closes it on success; an empty text is not sent.
        /// </summary>
        public async void SubmitFeedbackForm()
        {
            var fields = Presenter?.Fields;
            // A missing form or whitespace-only text sends nothing; the text that is sent is
            // trimmed, so "  hi " goes as "hi".
            if (fields == null || string.IsNullOrWhiteSpace(fields.UserFeedback))
            {
                Presenter?.DisplayFailure(StringService.GetLocalizedString("feedback_form_empty"));
                return;
            }

            object result;
            try
            {
                // A thrown exception is logged and becomes a null result, so it takes the same
                // failure path as an IException answer.
                result = await FeedbackFormTaskManager.FeedbackForm(new FeedbackFormRequest
                {
                    UserFeedback = fields.UserFeedback.Trim(),
                    IsFeedbackFollowupEnabled = fields.IsFeedbackFollowupEnabled
                });
            }
            catch (Exception e)
            {
                Logger.Debug(e);
                result = null;
            }

            if (result == null || result is IException)
            {
                Presenter?.DisplayFailure(StringService.GetLocalizedString("feedback_form_send_fail"));
                return;
            }

            // Failures return before this point, so the screen stays open with the typed text for
            // another try.
            Presenter?.DisplaySuccess(StringService.GetLocalizedString("feedback_form_send_success"));
            Router?.RouteBack();
        }
    }
}
