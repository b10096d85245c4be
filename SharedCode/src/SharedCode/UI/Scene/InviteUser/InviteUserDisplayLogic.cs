/*
 * Declares the invite user presenter: form fields and hint formatting, an email check,
 * role-section visibility (both set and read), notification text with a type string and its
 * visibility, asynchronous role loading, and project-selection label handling.
 */
using SharedCode.UI.Models;
using SharedCode.UI.Scene.SelectProjects;
using System.Threading.Tasks;

namespace SharedCode.UI.Scene.InviteUser
{
    public interface InviteUserDisplayLogic : IPresenter
    {
        InviteUserFormFields FormFields { get; set; }
        void FormatHintText();
        void CheckForExistingEmail();
        void ShowRoleSection(bool isRoleVisible);
        bool IsRoleVisible();
        void SetNotificationText(string text, string type);
        void SetNotificationVisibility(bool isVisible);
        Task LoadRoles();
        void SelectProjectsCheck();
        void SelectProjectClearSetLabel();
    }
}
