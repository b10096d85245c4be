/*
 * Presenter contract for the tutorials: read-only OK and don't-show-again commands, the current
 * form fields, filling from an observable collection of field sets, and a visibility flag for
 * don't-show-again.
 */
using SharedCode.UI.Models;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Core.UI.Scene.SR3Tutorials
{
    public interface TutorialsDisplayLogic : IPresenter
    {
        Command OkCommand { get; }

        Command DontShowMeAgainCommand { get; }

        TutorialsFormFields TutorialsFields { get; set; }

        void DisplayTutorialsInForm(ObservableCollection<TutorialsFormFields> formFieldsCollection);

        bool IsDontShowAgainVisible { get; set; }
    }
}
