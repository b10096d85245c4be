/*
 * Presenter contract for the project form: bound form fields, filling the form, and the
 * optional-settings icon together with its visibility flag.
 */
using SharedCode.UI.Models;
using Xamarin.Forms;

namespace Core.UI.Scene.NewProject
{
	public interface NewProjectDisplayLogic : IPresenter
	{
        ProjectFormFields FormFields { get; set; }

		void DisplayProjectInForm(ProjectFormFields formFields);

        void DisplayOptionalSettingsIcon(ImageSource settingsVisibleIcon);

        bool IsOptionalSettingsVisible { get; set; }

    }
}
