/*
 * Base presenter contract shared by the screen presenters. It covers title and subtitle text, each
 * with an optional debug-mode flag that defaults to false, the button text and enabling the bottom
 * button. It also offers an awaitable confirmation returning a bool, success, failure and general
 * alerts whose title and message both default to null, and a read-only side menu command.
 */
using System;
using System.Threading.Tasks;

namespace SharedCode.UI.Models
{
    using System.Windows.Input;

    public interface IPresenter
    {
        void DisplayTitle(string title, bool enableDebugMode = false);
        void DisplaySubtitle(String subtitle, bool enableDebugMode = false);
        void DisplayButtonText(String text);


        void SetButtomButtonEnable(bool v);

        Task<bool> DisplayConfirmationAsync(string title, string message);

        void DisplaySuccess(String message);

        void DisplayFailure(String message);

        void DisplayAlert(string title = null, string message = null);

        ICommand SideMenuTapCommand { get; }
    }
}
