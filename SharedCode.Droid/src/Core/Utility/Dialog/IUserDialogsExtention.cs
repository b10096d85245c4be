using System.Threading;
using System.Threading.Tasks;

namespace Core.Utility.Dialog
{
    /// <summary>
    /// Dialogs beyond the UserDialogs set: a confirm with a "remember my answer" choice, a confirm
    /// under a header image, and an image overlay that closes by itself.
    /// </summary>
    public interface IUserDialogsExtention
    {
        Task<RememberAndConfirmEventArgs> RememberAndConfirmAsync(string message, string title = null,
                                                                 string okText = null,
                                                                 string cancelText = null,
                                                                 string rememberText = null,
                                                                 CancellationToken? cancelToken = null);

        Task<bool> ImageHeaderConfirmAsync(string headerImage, string message = null, string okText = null,
                                           string cancelText = null, string rememberText = null,
                                           CancellationToken? cancelToken = null);

        UserDialogsExtentionConformType ConformDialogType { get; set; }

        void ShowImage(string icon, string message, int millsecondsDuration);
    }
}
