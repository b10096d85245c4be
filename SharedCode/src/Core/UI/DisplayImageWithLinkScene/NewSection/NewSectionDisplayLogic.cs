/*
 * Presenter contract for the section form screen. It adds bound section form fields, filling the
 * form, an image picker, showing a chosen image, and an optional-settings icon with its visibility
 * flag to the shared IPresenter calls.
 */
using Core.UI.Scene.NewSection;
using Xamarin.Forms;
using SharedCode.UI.Models;

namespace Core.UI.DisplayImageWithLinkScene.NewSection
{
    public interface NewSectionDisplayLogic : IPresenter
	{
		Core.UI.Scene.NewSection.SectionFormFields FormFields { get; set; }
		void DisplaySectionInForm(Core.UI.Scene.NewSection.SectionFormFields customerFormFields);
		void DisplayImagePicker();
        void DisplayImage(ImageSource image);
        void DisplayOptionalSettingsIcon(ImageSource settingsVisibleIcon);
        bool IsOptionalSettingsVisible { get; set; }
	}
}
