using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Core.Utility.Services
{
    /// <summary>
    /// Page navigation by key: each key is configured once with a page type, and pages are built
    /// with the parameters passed to the navigation call.
    /// </summary>
    public interface INavigationService
    {
        /// <summary>
        /// Key of the page shown now, or null if its type was never configured.
        /// </summary>
        string CurrentPageKey { get; }

        void Configure(string pageKey, Type pageType);

        Page SetRootPage(string rootPageKey);

        Page GetRootPage();

        Page GetCurrentPage();

        Task GoBack();

        Task NavigateAsync(string pageKey, params object[] parameters);

        Task NavigateAsync(string pageKey, bool isAnimated, params object[] parameters);

        Task NavigateModalAsync(string pageKey, params object[] parameters);

        /// <summary>
        /// Shows the page and removes every page below it from the current navigation stack.
        /// </summary>
        Task PushAsyncAsRoot(string rootPageKey, params object[] parameters);
    }
}
