/*
 * Content page whose ControlTemplate is either a logged-in or an anonymous navigation bar, chosen
 * by ShowSubTitle. Both templates are built once in the constructor and kept in properties that
 * raise change notifications, and SetControlTemplate swaps between them whenever ShowSubTitle is
 * assigned.
 */
using Xamarin.Forms;
using Core.Utility.ResourceDictionaries;

namespace Core.Utility.Pages
{
    public class CustomNavBarPage : ContentPage
    {
        #region Variable
        public bool _showSubTitle = false;
        ControlTemplate _anonymousControlTemplate, _loggedInControlTemplate, _selectionTemplate;
        #endregion

        #region Private Property
        /// <summary>
        /// Any assignment, even of the same value, raises the notification and reapplies the
        /// template.
        /// </summary>
        public bool ShowSubTitle
        {
            get => _showSubTitle;
            set
            {
                _showSubTitle = value;
                OnPropertyChanged(nameof(ShowSubTitle));
                SetControlTemplate();
            }
        }

        ControlTemplate AnonymousControlTemplate
        {
            get => _anonymousControlTemplate;
            set
            {
                _anonymousControlTemplate = value;
                OnPropertyChanged(nameof(AnonymousControlTemplate));
            }
        }

        ControlTemplate LoggedInControlTemplate
        {
            get => _loggedInControlTemplate;
            set
            {
                _loggedInControlTemplate = value;
                OnPropertyChanged(nameof(LoggedInControlTemplate));
            }
        }

        ControlTemplate SelectionTemplate
        {
            get => _selectionTemplate;
            set
            {
                _selectionTemplate = value;
                OnPropertyChanged(nameof(SelectionTemplate));
            }
        }
        #endregion

        /// <summary>
        /// Both templates are created here, but ControlTemplate is only assigned once ShowSubTitle
        /// is set or SetControlTemplate is called.
        /// </summary>
        public CustomNavBarPage()
        {
            AnonymousControlTemplate = new AnonymousNavBar();
            LoggedInControlTemplate = new LoggedInNavBar();
            BackgroundColor = Color.White;
        }

        #region Public Method
        public void SetControlTemplate()
        {
            // True selects the logged-in bar; false selects the anonymous one.
            ControlTemplate = ShowSubTitle ? LoggedInControlTemplate : AnonymousControlTemplate;
        }
        #endregion
    }
}
