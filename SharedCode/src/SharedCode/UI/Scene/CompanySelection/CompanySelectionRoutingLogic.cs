/*
 * Company selection routing: back, plus a check for entry from the main menu.
 */
using SharedCode.UI.Models;

namespace SharedCode.UI.Scene.CompanySelection
{
    public interface CompanySelectionRoutingLogic : IRouter
    {
        bool IsFromMainMenu ();
    }
}
