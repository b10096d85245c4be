using System.Windows.Input;
using Xamarin.Forms;

namespace Core.UI.ViewModels
{
    /// <summary>
    /// Short forms of InitializeToolBar used by the page view models.
    /// </summary>
    public abstract partial class NavigationPageBase
    {
        /// <summary>
        /// A sub page: back icon, no options menu.
        /// </summary>
        public void InitializeToolBar(string title)
        {
            InitializeToolBar(title, false, false);
        }

        public void InitializeToolBar(string title, bool isMainPage)
        {
            InitializeToolBar(title, isMainPage, false);
        }

        /// <summary>
        /// Toolbar of a detail page: isEditing gives the main-page (menu) icon, isCalibrating shows
        /// the options menu, isProgressing the sort entry; a Color given as color replaces the bar
        /// colour, null keeps it.
        /// </summary>
        public void InitializeToolBar(string title, bool isEditing, bool isCalibrating, object color, bool isProgressing,
                                      LineBreakMode lineBreakMode = LineBreakMode.TailTruncation, bool isMenuImageVisible = true)
        {
            InitializeToolBar(title, isEditing, isCalibrating, (ICommand)null, isProgressing, lineBreakMode, isMenuImageVisible);
            if (color is Color barColor)
            {
                BackgroundColor = barColor;
            }
        }

        /// <summary>
        /// Toolbar of a list page: showActionIcon shows the options menu; delayLoadingMask and
        /// autoResize keep the bar as it is (no loading mask, title truncated).
        /// </summary>
        public void InitializeToolBar(string title, bool isMainPage, bool showActionIcon, bool delayLoadingMask,
                                      LineBreakMode lineBreakMode = LineBreakMode.TailTruncation, bool autoResize = true)
        {
            InitializeToolBar(title, isMainPage, showActionIcon, (ICommand)null, false, lineBreakMode, true);
        }
    }
}
