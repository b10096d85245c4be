/*
 * Presenter contract for the user profile editor: bound form fields, filling the form, a read-only
 * delete-user command and refreshing the selected-projects label.
 */
using SharedCode.UI.Models;
using Xamarin.Forms;

namespace Core.UI.Scene.EditUsersProfile
{
    public interface EditUsersProfileDisplayLogic : IPresenter
    {
        EditUsersProfileFormFields FormFields { get; set; }
        void DisplayUserProfileInForm(EditUsersProfileFormFields form);

        Command DeleteUser { get; }

        void SetSelectedProjectsLabel();

    }
}
