/*
 * Provides one app-wide navigation service, created during App's static initialization and shared
 * by every caller.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Core.UI
{
    /// <summary>
    /// App class
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Get-only, so the instance cannot be replaced; callers see only the interface.
        /// </summary>
        public static Core.Utility.Services.INavigationService NavigationService { get; }
            = new Core.Utility.Services.ViewNavigationService();
    }

}
