/*
 * Declares the new gradient presenter's form fields and a call that shows given fields in the
 * form.
 */
using SharedCode.UI.Models;
using Core.DAL.DBModel;

namespace SharedCode.UI.Scene.NewGradient
{
    public interface NewGradientDisplayLogic : IPresenter 
    {
        GradientFormFields FormFields { get; set; } 
        void DisplayGradientInForm( GradientFormFields gradientFormFields );
    }
}
