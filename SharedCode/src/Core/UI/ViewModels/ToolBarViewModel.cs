/*
 * Holds a page's toolbar state as bindable properties whose setters each raise a change notice, so
 * bound views refresh when a value is assigned. InitializeToolBarAndBottomButton fills the state
 * in one call: the header text, three colours read from GTColor, an icon chosen by whether the
 * page is a main page, the two commands and the options-menu visibility. Until that call, every
 * property keeps its default value.
 */
using Xamarin.Forms;
using System.Windows.Input;
using Core.Utility;
using Core.Utility.Custom;

namespace Core.UI.ViewModels
{
    public partial class ToolBarViewModel : ObservableObject
    {
        private string _headerText;
        private string _isMoreOptionsMenuVisible;
        private ImageSource _menuImage;
        private ICommand _sideMenuTapCommand;
        private ICommand _moreOptionsMenuCommand;

        /// <summary>
        /// Sets nothing, so the header, icon and commands stay null until
        /// InitializeToolBarAndBottomButton runs.
        /// </summary>
        public ToolBarViewModel()
        {
            
        }


        /// <summary>
        /// Sets title, colours and the left icon: a hamburger on main pages, a back arrow
        /// elsewhere.
        /// </summary>
        public void InitializeToolBarAndBottomButton(string title, bool isMainPage, ICommand sideMenu, string isOptionVisible, ICommand moreOptionsMenuCommand = null)
        {
            HeaderText = title;
            // The colours are fetched from GTColor on each call, so calling the method again
            // re-applies whatever GTColor returns at that time.
            BackgroundColor = GTColor.getLannelorBaseColor();
            TextColor = GTColor.getToolBarTextColor();
            TitleTextColor = GTColor.getTitleTextColor();

            // isMainPage alone picks the icon, and the image is given by a file name that
            // ImageSource.FromFile resolves.
            if (isMainPage)
            {
                MenuImage = ImageSource.FromFile("hamburger");
            }
            else
            {
                MenuImage = ImageSource.FromFile("all_backbtn");
            }
            // Commands go straight into the fields, skipping the property setters, so no change
            // notice is raised for them.
            _sideMenuTapCommand = sideMenu;
            // A null moreOptionsMenuCommand, the default, is stored as is.
            _moreOptionsMenuCommand = moreOptionsMenuCommand;
            // Visibility of the options menu is a string, passed through unchanged.
            IsMoreOptionsMenuVisible = isOptionVisible;
        }

        private Color _backgroundColor;
        private Color _textColor;
        private Color _titleTextColor;

        public Color BackgroundColor
        {
            get => _backgroundColor;
            set
            {
                _backgroundColor = value;
                OnPropertyChanged(nameof(BackgroundColor));
            }
        }

        public Color TextColor
        {
            get => _textColor;
            set
            {
                _textColor = value;
                OnPropertyChanged(nameof(TextColor));
            }
        }

        public Color TitleTextColor
        {
            get => _titleTextColor;
            set
            {
                _titleTextColor = value;
                OnPropertyChanged(nameof(TitleTextColor));
            }
        }

        public string HeaderText
        {
            get => _headerText;
            set
            {
                _headerText = value;
                OnPropertyChanged(nameof(HeaderText));
            }
        }

        public ImageSource MenuImage
        {
            get => _menuImage;
            set
            {
                _menuImage = value;
                OnPropertyChanged(nameof(MenuImage));
            }
        }

        /// <summary>
        /// Assigning this property notifies bindings, while the initializer's direct field write
        /// does not.
        /// </summary>
        public ICommand SideMenuTapCommand
        {
            get => _sideMenuTapCommand;
            set
            {
                _sideMenuTapCommand = value;
                OnPropertyChanged(nameof(SideMenuTapCommand));
            }
        }
        /// <summary>
        /// Bindings read this property as a string, so a view that binds it to a bool property
        /// needs a converter.
        /// </summary>
        public string IsMoreOptionsMenuVisible
        {
            get => _isMoreOptionsMenuVisible;
            set
            {
                _isMoreOptionsMenuVisible = value;
                OnPropertyChanged(nameof(IsMoreOptionsMenuVisible));
            }
        }
    } 
}
