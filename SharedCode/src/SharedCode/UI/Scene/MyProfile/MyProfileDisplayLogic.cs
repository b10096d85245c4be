/*
 * Declares the my profile presenter: form fields and a way to show them, a get-only edit command,
 * password update, and picking and showing an image.
 */
using SharedCode.UI.Models;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.MyProfile
{
    public interface MyProfileDisplayLogic : IPresenter
    {
        MyProfileModel.MyProfileFormFields FormFields { get; set; }
        void DisplayProfileInForm(MyProfileModel.MyProfileFormFields formFields);
        Command EditProfileCommand { get; }
        void UpdatePassword();
        void DisplayImagePicker();
        void DisplayImage(ImageSource image);
    }
}
