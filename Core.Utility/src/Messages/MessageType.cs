/*
 * Lists the kinds of message presentation, grouped by regions into dialogs, menus, toasts and
 * loading, and diagnostics.
 */
namespace Core.Utility.Messages
{
    /// <summary>
    /// How a Message is presented. Upper-case names are the same kinds as their mixed-case
    /// spellings.
    /// </summary>
    public enum MessageType
    {
        #region Dialogs
        /// <summary>
        /// Members take implicit values from 0 in declaration order across all regions, so
        /// inserting one renumbers every member after it.
        /// </summary>
        Alert,
        Dialog,
        Info,
        Information,
        Warning,
        Error,
        Failure,
        Success,
        SuccessAPI,
        Confirm,
        Confirmation,
        ConfirmCustom,
        NotCancelConfirm,
        DialogMessageYesNo,
        Prompt,
        Input,
        Block,
        MessageUp,
        LongTime,
        SupportDialog,
        ContactUs,
        ShowContactCustomerServiceProgrammaticallyPopupFromForm,
        PopUpCustom,
        ShowPopup,
        SetPouringTime,
        MigrationData,
        Deleted,
        DeletedFailure,
        #endregion

        #region Menus
        Action,
        ActionDialog,
        Menu,
        ShowMenu,
        ShowContextMenu,
        ThreeDotsMenu,
        #endregion

        #region Toasts and loading
        Toast,
        ToastShort,
        ToastMessage,
        ToastWithNoAction,
        ShowSuccessToast,
        ShowErrorToast,
        ForegroundService,
        HideLoadingScreen,
        #endregion

        #region Diagnostics
        EventTrace,
        ErrorTrace,
        Analytics,
        Event1,
        Event2,
        #endregion

        /// <summary>
        /// Each alias shares the value of its mixed-case name, so ACTION == Action holds and a
        /// switch cannot list both as separate case labels.
        /// </summary>
        ACTION = Action,
        CONFIRM = Confirm,
        INFO = Info,
        ERROR = Error,
    }
}
