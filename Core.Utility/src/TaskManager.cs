using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Core.Utility.Exceptions;
using Core.Utility.Messages;
using Xamarin.Forms;

namespace Core.Utility
{
    /// <summary>
    /// Runs the app's long work (cloud requests, Bluetooth downloads, calculations) with a time
    /// limit, an optional loading screen and one error rule: a task never throws to its caller.
    /// A failure comes back as the result value, an IException for cloud errors, so callers test
    /// "result is IException" before they cast.
    /// </summary>
    public static class TaskManager
    {
        /// <summary>
        /// Time limit of network tasks when the caller gives none.
        /// </summary>
        private const int DefaultNetworkTimeOutSecond = 60;

        #region Public API
        /// <summary>
        /// Runs a cloud request on a background thread. A null loading text runs it silently; any
        /// other text (an empty one gives the default "loading" text) shows the loading screen
        /// until the request ends. Errors come back as IException values: a timeout or an
        /// unreachable server as NetworkException; bad-request and invalid-token errors as they
        /// were thrown. timeDelay, when given, is the time limit in seconds and replaces
        /// timeOutLimitSecond.
        /// </summary>
        public static Task<object> StartNetworkBackgroundTask(Func<CancellationToken?, Task<object>> task, string loadingText = null, long timeOutLimitSecond = DefaultNetworkTimeOutSecond, long timeDelay = 0)
        {
            long limit = timeDelay > 0 ? timeDelay : timeOutLimitSecond;
            return RunAsync(task, loadingText, limit, true, true);
        }

        /// <summary>
        /// Runs local work (Bluetooth, database, calculations) on a background thread. A time limit
        /// of 0 or less means no limit; a time limit reached gives false. A failure gives null, an
        /// IException failure gives the exception.
        /// </summary>
        public static Task<object> StartBackgroundTask(Func<CancellationToken?, Task<object>> task, string loadingText = null, long timeOutLimitSecond = 0)
        {
            return RunAsync(task, loadingText, timeOutLimitSecond, true, false);
        }

        /// <summary>
        /// Same as StartBackgroundTask, but the work starts on the calling thread, so it may touch
        /// the page and objects owned by that thread.
        /// </summary>
        public static Task<object> StartTask(Func<CancellationToken?, Task<object>> task, string loadingText = null, long timeOutLimitSecond = 0)
        {
            return RunAsync(task, loadingText, timeOutLimitSecond, false, false);
        }
        #endregion

        #region Runner
        private static async Task<object> RunAsync(Func<CancellationToken?, Task<object>> task, string loadingText, long timeOutLimitSecond, bool onBackgroundThread, bool isNetworkTask)
        {
            var cancellationTokenSource = timeOutLimitSecond > 0
                ? new CancellationTokenSource(TimeSpan.FromSeconds(timeOutLimitSecond))
                : new CancellationTokenSource();
            var finished = new TaskCompletionSource<bool>();
            ShowLoading(loadingText, finished.Task);
            try
            {
                CancellationToken? token = cancellationTokenSource.Token;
                Task<object> work = onBackgroundThread ? Task.Run(() => task(token)) : task(token);

                if (timeOutLimitSecond > 0)
                {
                    // The work is not awaited past its limit; it gets the cancelled token and its
                    // late result is dropped.
                    var limit = Task.Delay(Timeout.Infinite, cancellationTokenSource.Token);
                    if (await Task.WhenAny(work, limit) != work)
                    {
                        ObserveLateFailure(work);
                        var timedOut = OnFailure(new TimeoutException("The task did not finish in " + timeOutLimitSecond + " s."), isNetworkTask);
                        // The timed local tasks (Bluetooth downloads and scans) answer whether
                        // they succeeded, so a time limit reached answers false.
                        return isNetworkTask ? timedOut : false;
                    }
                }

                return await work;
            }
            catch (Exception e)
            {
                return OnFailure(e, isNetworkTask);
            }
            finally
            {
                finished.TrySetResult(true);
                cancellationTokenSource.Dispose();
            }
        }

        /// <summary>
        /// The failure is logged here, so callers only decide what to show. Cloud failures keep
        /// their IException; the others become a NetworkException for network tasks and null for
        /// local tasks.
        /// </summary>
        private static object OnFailure(Exception e, bool isNetworkTask)
        {
            if (e is AggregateException aggregate && aggregate.InnerException != null)
            {
                e = aggregate.InnerException;
            }
            Logger.Debug(e, nameof(TaskManager));

            if (e is IException)
            {
                if (e is InvalidTokenException)
                {
                    // The app logs the user out and asks for a new login on this message.
                    MessagingCenter.Send<object, object>(nameof(TaskManager), "invalid_token", null);
                }
                return e;
            }

            if (!isNetworkTask)
            {
                return null;
            }

            if (e is TimeoutException || e is OperationCanceledException)
            {
                return new NetworkException(StringService.GetLocalizedString("all_msg_timeout"), e);
            }

            if (e is HttpRequestException)
            {
                return new NetworkException(StringService.GetLocalizedString("all_msg_no_network"), e);
            }

            return new NetworkException(e.Message, e);
        }

        private static void ObserveLateFailure(Task work)
        {
            work.ContinueWith(t => Logger.Debug(t.Exception, nameof(TaskManager)), TaskContinuationOptions.OnlyOnFaulted);
        }
        #endregion

        #region Loading screen
        /// <summary>
        /// Asks the app's message receiver for the loading screen, which it closes when the task
        /// has ended.
        /// </summary>
        private static void ShowLoading(string loadingText, Task<bool> untilFinished)
        {
            if (loadingText == null)
            {
                return;
            }

            MessagingCenter.Send<object, Message>(nameof(TaskManager), Message.KeyMessage, new Message
            {
                Type = MessageType.ForegroundService,
                Text = loadingText.Length == 0 ? StringService.GetLocalizedString("all_loading") : loadingText,
                TaskDuringLoading = untilFinished
            });
        }
        #endregion
    }
}
