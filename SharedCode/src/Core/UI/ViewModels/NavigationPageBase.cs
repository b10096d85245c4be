/*
 * Base view model for navigation pages: it holds toolbar state, lifecycle hooks and checks on the
 * current project. The constructor takes the page and subscribes to its Appearing and Disappearing
 * events, which are forwarded to virtual hooks on the main thread. InitializeToolBar sets the
 * header text, colours, the menu image with its tap command, and the sort controls, and every
 * setter raises a change notification. Subclasses supply Project, and the Is*Entity checks plus
 * IsDemoOrReadOnly use it to block editing and post info messages through MessagingCenter.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Core.UI.Views;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.Messages;
using Core.Utility.Properties;
using Core.Utility.Services;
using Core.DAL.DBModel;
using Core.Authentication.Model;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Core.UI.ViewModels
{
    public abstract partial class NavigationPageBase : ObservableObject
    {
        private string subtitle;
        /// <summary>
        /// Derived view models set this flag before navigating away to block repeat taps.
        /// OnPageAppearing clears it.
        /// </summary>
        protected bool AboutToLeave = false;

        public NavigationPageOpenType PageOpenAs { get; set; }

        protected Page ContextPage
        {
            get; private set;
        }

        /// <summary>
        /// The page must be non-null, because the constructor dereferences it for the safe-area
        /// setting and the event subscriptions. MenuItems starts as an empty list rather than null.
        /// </summary>
        public NavigationPageBase(Page page)
        {
            MenuItems = new List<ImageMenuItem>();
            ContextPage = page;
            IsMenuImageVisible = true;

            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(ContextPage.On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);

            ContextPage.Appearing += (sender, e) =>
            {
                // The hook is queued on the main thread, so it runs after the event handler has
                // returned rather than inside it.
                Device.BeginInvokeOnMainThread(() => { OnPageAppearing(); });
            };
            ContextPage.Disappearing += (sender, e) =>
            {
                Device.BeginInvokeOnMainThread(() => { OnPageDisAppearing(); });
            };
        }

        public string Subtitle
        {
            get { return subtitle; }
            set
            {
                subtitle = value;
                OnPropertyChanged("Subtitle");
            }
        }

        public Color PageBackgroundColor => ThemeManager.Current.PageBackgroundColor;

        /// <summary>
        /// Clears the navigation guard each time the page is shown. An override that skips the base
        /// call leaves AboutToLeave unchanged.
        /// </summary>
        public virtual void OnPageAppearing()
        {
            AboutToLeave = false;
            Core.UI.Utility.PushNotificationCenter.HandleNotificationOpened();
        }

        public virtual void OnPageDisAppearing()
        {

        }

        /// <summary>
        /// In a dark theme the theme's own title colour is used; otherwise
        /// GTColor.getLannelorBaseColor supplies it.
        /// </summary>
        public Color TitleColor
        {
            get
            {
                if (ThemeManager.Current.IsDark)
                    return ThemeManager.Current.TitleColor;
                else
                    return GTColor.getLannelorBaseColor();
            }
        }

        /// <summary>
        /// Defaults to null, so every Is*Entity check returns false unless a subclass supplies a
        /// project.
        /// </summary>
        protected virtual Project Project => null;

        protected bool IsArchivedEntity()
        {
            return Project != null && Project.IsArchived;
        }

        protected bool IsDemoEntity()
        {
            return Project != null && Project.IsDemo;
        }

        protected bool IsReadOnlyEntity()
        {
            return Project != null && Project.IsReadOnly;
        }

        /// <summary>
        /// The demo check comes first, so a project that is both demo and read-only only gets the
        /// code-12 message. A true result means a message has already been posted and the caller
        /// should stop.
        /// </summary>
        protected virtual bool IsDemoOrReadOnly()
        {
            if (IsDemoEntity())
            {
                MessagingCenter.Send<object, Message>(this, "message", new Message { Text = string.Format(StringService.GetLocalizedString("all_template_msg_only_for_view"), Project?.Name), Code = 12, Type = MessageType.Info });
                return true;
            }
            if (IsReadOnlyEntity())
            {
                MessagingCenter.Send<object, Message>(this, "message", new Message { Text = string.Format(StringService.GetLocalizedString("all_template_msg_project_read_only"), Project?.Name), Code = 13, Type = MessageType.Info });
                return true;
            }
            return false;
        }

        private List<ImageMenuItem> _menuItems;
        public List<ImageMenuItem> MenuItems
        {
            get
            {
                return _menuItems;
            }
            set
            {
                _menuItems = value;
                OnPropertyChanged("MenuItems");
            }
        }

        /// <summary>
        /// Logs the entity's UUID and name, so dbEntity must not be null.
        /// </summary>
        public void TraceEvent(string eventName, IEntity dbEntity)
        {
            DiagnosticTool.LogEvent("NavigationPageBase", $"{eventName}", new Dictionary<string, string> { { "uuid", dbEntity.UUID }, { "name", dbEntity.Name } });
        }
        public void TraceEvent(string eventName, string text)
        {
            DiagnosticTool.LogEvent("NavigationPageBase", $"{eventName}", new Dictionary<string, string> { { "name", text } });
        }

        public virtual void BackButtonPressed(object ob)
        {
            ServiceLocator.GetService<INavigationService>().GoBack();
        }

        /// <summary>
        /// The default only writes a log line. Subclasses override it to sort, and
        /// InitializeToolBar binds it to the toolbar's right button.
        /// </summary>
        public virtual async void SortList(object obj)
        {
            Logger.Message("Sorting Sensors");
        }

        /// <summary>
        /// The environment decides the header suffix. Example: title "Projects" with environment
        /// "T" gives "Projects(T)". "Dynamic" ignores the title and shows "(DY)". Any other
        /// environment leaves HeaderText as it was.
        /// </summary>
        public void InitializeToolBar(string title, bool isMainPage, bool isOptionVisible, ICommand moreOptionsMenuCommand = null,
                                  bool isSortVisible = false, LineBreakMode lineBreakMode = LineBreakMode.TailTruncation,
                                  bool isMenuImageVisible = true)
        {
            switch (AppProperties.Instance().Environment)
            {
                case "Production":
                    HeaderText = title;
                    break;
                case "T":
                    HeaderText = String.Format("{0}(T)", title);
                    break;
                case "D":
                    HeaderText = String.Format("{0}(D)", title);
                    break;
                case "Local":
                    HeaderText = String.Format("{0}(Local)", title);
                    break;
                case "Dynamic":
                    HeaderText = "(DY)";
                    break;
            }

            BackgroundColor = ThemeManager.Current.LannelorBackgroundColor;

            TextColor = ThemeManager.Current.NavToolBarTextColor;
            // When the menu image is hidden, MenuImage is set to null and the side-menu command is
            // left as it was.
            if (isMenuImageVisible)
            {
                if (isMainPage)
                {
                    MenuImage = ImageSource.FromFile("hamburger");

                    // The hamburger only toggles the menu when the app root is a MainPage;
                    // otherwise the tap does nothing.
                    _sideMenuTapCommand = new Command(() =>
                    {
                        if (GlobalValues.AppRootPage is MainPage)
                            ((MainPage)GlobalValues.AppRootPage).OnToggleRequest();
                    });
                }
                else
                {
                    MenuImage = ImageSource.FromFile("all_backbtn");
                    _sideMenuTapCommand = new Command(BackButtonPressed);
                }
            }
            else
            {
                MenuImage = null;
            }

            // The right button is always wired to SortList whatever isSortVisible is.
            // IsSortVisible only controls whether the button shows.
            ToolbarRightButtonCommand = new Command(SortList);
            _moreOptionsMenuCommand = moreOptionsMenuCommand;
            IsMoreOptionsMenuVisible = isOptionVisible;
            SortText = StringService.GetLocalizedString("scan_sensor_sort");
            IsSortVisible = isSortVisible;
            TruncationMethod = lineBreakMode;
        }

        private Color _backgroundColor;

        public Color BackgroundColor
        {

            get
            {
                return _backgroundColor;
            }
            set
            {
                _backgroundColor = value;
                OnPropertyChanged("BackgroundColor");
            }
        }

        private LineBreakMode _truncationMethod;

        public LineBreakMode TruncationMethod
        {

            get
            {
                return _truncationMethod;
            }
            set
            {
                _truncationMethod = value;
                OnPropertyChanged("TruncationMethod");
            }
        }

        private Color _textColor;
        public Color TextColor
        {
            get
            {
                return _textColor;
            }
            set
            {
                _textColor = value;
                OnPropertyChanged("TextColor");
            }
        }

        private string _headerText;
        public string HeaderText
        {
            get
            {
                return _headerText;
            }
            set
            {
                _headerText = value;
                OnPropertyChanged("HeaderText");
            }
        }

        private string _sortText;
        public string SortText
        {
            get
            {
                return _sortText;
            }
            set
            {
                _sortText = value;
                OnPropertyChanged("SortText");
            }
        }

        private ImageSource _menuImage;
        public ImageSource MenuImage
        {
            get
            {
                return _menuImage;
            }
            set
            {
                _menuImage = value;
                OnPropertyChanged("MenuImage");
            }
        }

        private ICommand _sideMenuTapCommand;
        public ICommand SideMenuTapCommand
        {
            get
            {
                return _sideMenuTapCommand;
            }
            set
            {
                _sideMenuTapCommand = value;
                OnPropertyChanged("SideMenuTapCommand");
            }
        }

        private ICommand _sortTapCommand;
        /// <summary>
        /// Backed by _sortTapCommand. InitializeToolBar assigns it through this setter, so a change
        /// notification is raised.
        /// </summary>
        public ICommand ToolbarRightButtonCommand
        {
            get
            {
                return _sortTapCommand;
            }
            set
            {
                _sortTapCommand = value;
                OnPropertyChanged("ToolbarRightButtonCommand");
            }
        }

        private ICommand _moreOptionsMenuCommand;
        private bool _isMoreOptionsMenuVisible;

        public bool IsMoreOptionsMenuVisible
        {
            get
            {
                return _isMoreOptionsMenuVisible;
            }
            set
            {
                _isMoreOptionsMenuVisible = value;
                OnPropertyChanged("IsMoreOptionsMenuVisible");
            }
        }

        private bool _isSortVisible;

        public bool IsSortVisible
        {
            get
            {
                return _isSortVisible;
            }
            set
            {
                _isSortVisible = value;
                OnPropertyChanged("IsSortVisible");
            }
        }

        private bool _isMenuImageVisible;

        /// <summary>
        /// The constructor sets this to true. InitializeToolBar chooses MenuImage from its own
        /// parameter and does not change this property.
        /// </summary>
        public bool IsMenuImageVisible
        {
            get
            {
                return _isMenuImageVisible;
            }
            set
            {
                _isMenuImageVisible = value;
                OnPropertyChanged("IsMenuImageVisible");
            }
        }
    }
}
