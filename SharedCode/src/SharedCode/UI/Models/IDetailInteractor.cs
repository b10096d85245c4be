/*
 * Extends the base interactor for detail screens with form watch and unwatch calls and an
 * optional-settings toggle.
 */
using SharedCode.UI.Models;

namespace SharedCode.UI.Models
{
    public interface IDetailInteractor:IInteractor
    {
        void WatchFormUpdate();
        void UnWatchFormUpdate();
        void ChangeOptionalSettingsVisible();
    }

}
