// Stand-in for the Acr.UserDialogs package: the dialog service (IUserDialogs) and the loading dialog
// it hands out (IProgressDialog).
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);

        IDisposable Confirm(ConfirmConfig config);

        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null,
                                CancellationToken? cancelToken = null);

        IDisposable DatePrompt(DatePromptConfig config);

        IDisposable Toast(string message, TimeSpan? dismissTimer = null);

        // Shown at once; a cancel button is offered when onCancel is given.
        IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null);

        // Hides the loading dialog last shown by Loading.
        void HideLoading();
    }

    public interface IProgressDialog : IDisposable
    {
        string Title { get; set; }

        void Hide();
    }
}
