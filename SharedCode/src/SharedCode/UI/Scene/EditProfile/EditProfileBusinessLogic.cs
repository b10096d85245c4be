/*
 * Declares the edit profile scene's logic: the presenter and router it holds, profile loading and
 * updating, and an email check that returns its result as a bool.
 */
using Core.Authentication.Model;
using SharedCode.UI.Models;
using Xamarin.Forms;
using Core.DAL.DBModel;

namespace SharedCode.UI.Scene.EditProfile
{
   public interface EditProfileBusinessLogic : IDetailInteractor
   {
        EditProfileDisplayLogic Presenter { get; set; }
        EditProfileRoutingLogic Router { get; set; }
        void Update();
        void LoadProfile();
        bool CheckEmailValidity();
   }
}
