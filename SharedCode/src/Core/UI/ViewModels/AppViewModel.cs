/*
 * Exposes a fixed header string for an app view to bind.
 */
namespace Core.UI.ViewModels
{
    public class AppViewModel
    {
        public string HeaderText => "Control Template Demo App";
    }
}
