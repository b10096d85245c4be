/*
 * Extends the user dialogs with a remember-me confirm, an image-header confirm and a timed image
 * overlay. The two confirm methods store a builder in _dialogBuilder and then call the base
 * ConfirmAsync. The overridden Confirm takes the stored builder, clears it and uses it to build
 * the dialog, falling back to the standard confirm when none is stored. ShowImage shows the
 * overlay and schedules its own dismissal.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Acr.UserDialogs.Builders;
using Android.App;
using Android.OS;
using Android.Widget;
using Core.Utility.Dialog;

namespace SharedCode.Utility.UserDialogs; 

public class GTUserDialogsImplExtention : UserDialogsImpl, IUserDialogsExtention {
    public GTUserDialogsImplExtention(Func<Activity> getTopActivity) : base(getTopActivity) {
    }

    /// <summary>
    /// Remember-row text kept from the latest RememberAndConfirmAsync call, for Confirm to pass on
    /// to the builder.
    /// </summary>
    private string _rememberText;
    /// <summary>
    /// Builder handed from the async confirm methods to the next Confirm call, which clears it.
    /// </summary>
    private ConfirmBuilder _dialogBuilder;
    /// <summary>
    /// Value that Confirm passes to ImageHeaderConfirmBuilder.BuildDialog.
    /// </summary>
    private string _headerImage = "all_ai.png";

    public async Task<RememberAndConfirmEventArgs> RememberAndConfirmAsync(string message, string title = null,
                                                                           string okText = null,
                                                                           string cancelText = null,
                                                                           string rememberText = null,
                                                                           CancellationToken? cancelToken = null) {
        this._rememberText = rememberText;
        var builder = new RememberConfirmBuilder();
        _dialogBuilder = builder;
        // The local builder is kept so that Remembered is read from the same instance after the
        // dialog has closed.
        var result = await base.ConfirmAsync(message, title, okText, cancelText, cancelToken: cancelToken);
        return new RememberAndConfirmEventArgs {
                                                   Result = result,
                                                   Remembered = builder.Remember
        };
    }

    public Task<bool> ImageHeaderConfirmAsync(string headerImage, string message = null, string okText = null,
                                              string cancelText = null, string rememberText = null,
                                              CancellationToken? cancelToken = null) {
        _dialogBuilder = new ImageHeaderConfirmBuilder();
        return base.ConfirmAsync(message, null, okText, cancelText, cancelToken: cancelToken);
    }

    public UserDialogsExtentionConformType ConformDialogType {
        // Both accessors throw NotSupportedException, so the dialog type can be neither read nor
        // set here.
        get => throw new NotSupportedException();
        set => throw new NotSupportedException();
    }

    /// <summary>
    /// When neither builder type is stored, the standard confirm dialog is shown.
    /// </summary>
    public override IDisposable Confirm(ConfirmConfig config) {
        var activity = this.TopActivityFunc();
        var stored = _dialogBuilder;
        // Cleared before use, so a stored builder shapes only one dialog and later plain Confirm
        // calls fall through to the base.
        _dialogBuilder = null;
        var builder = stored as RememberConfirmBuilder;
        if (builder != null)
            return this.Show(activity, () => builder.BuildDialog(activity, config, this._rememberText));

        var customerBuilder = stored as ImageHeaderConfirmBuilder;
        if (customerBuilder != null)
            return this.Show(activity, () => customerBuilder.BuildDialog(activity, config, this._headerImage));
        
        return base.Confirm(config);
        
    }

    public void ShowImage(string icon, string message, int millsecondsDuration) {
        var topActivity = this.TopActivityFunc();
        var dialog = new OverlayWithImageBuilder().BuildDialog(topActivity, icon, message);
       
        this.Show(topActivity, () => dialog);
      

        // new Handler() binds to the calling thread's looper, so ShowImage must run on a thread
        // that has one, such as the UI thread; the dialog is dismissed after millsecondsDuration
        // milliseconds.
        var handler = new Handler();
        Action runnableAction = () => {
            dialog.Dismiss();
        };
        handler.PostDelayed(runnableAction, millsecondsDuration);
    }
}
