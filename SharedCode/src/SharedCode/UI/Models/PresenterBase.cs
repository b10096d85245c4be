/*
 * Holds the bindable state that page presenters share: the navigation bar title and subtitle, the
 * back and right-action controls, the left and right images, theme colors and a bottom button.
 * When debug mode is requested, the title and subtitle can carry an environment suffix taken from
 * AppProperties. The bottom button's command is created once, and SetButtomButtonEnable turns it
 * on or off by flipping a flag and asking bound views to query it again. Where a dialog has
 * buttons, the dialog helpers pass localized labels for them.
 */
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.DialogUtil;
using Core.Utility.Properties;
using Core.Utility.Services;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
namespace SharedCode.UI.Models
{
    public abstract class PresenterBase : ObservableObject, IPresenter
    {
        #region variables and ui elements
        /// <summary>
        /// Starts true, so the back button shows unless a presenter clears it.
        /// </summary>
        bool _isBackbuttonVisible = true;
        string _title, _subtitle;
        /// <summary>
        /// This is a public field, so writing it directly skips the notification that ActionTitle
        /// raises.
        /// </summary>
        public string _actionTitle;
        bool _isRightActionMenuVisible;
        bool _isSelectionBar;
        bool _isRightActionImageVisible;
        /// <summary>
        /// Defaults to a back-button image through the implicit string-to-ImageSource conversion of
        /// Xamarin.Forms.
        /// </summary>
        ImageSource _leftImageSource = "all_backbtn.png";
        ImageSource _rightImageSource;

        // UI BottomButton
        private string _buttonText;
        #endregion

        #region UI Elements
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                this.SetProperty(ref _title, value);
            }
        }
        public string Subtitle
        {
            get
            {
                return _subtitle;
            }
            set
            {
                this.SetProperty(ref _subtitle, value);
            }
        }
        /// <summary>
        /// Android uses the Title named size and every other platform uses the Large size. The
        /// value is computed on each read and never notified.
        /// </summary>
        public double SubTitleFontSize
        {
            get
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    return Device.GetNamedSize(NamedSize.Title, typeof(Label));
                }
                return Device.GetNamedSize(NamedSize.Large, typeof(Label));
            }
        }

        /// <summary>
        /// With debug mode on, the environment from AppProperties decides the result. For example,
        /// "Projects" in environment "T" becomes "Projects(T)" and "Production" keeps the title as
        /// it is. "Dynamic" replaces the title with "(DY)", and any unlisted environment leaves
        /// Title unchanged. With debug mode off, the title is used as given.
        /// </summary>
        public void DisplayTitle(string title, bool enableDebugMode = false)
        {
            if (enableDebugMode)
            {
                switch (AppProperties.Instance().Environment)
                {
                    case "Production":
                        Title = title;
                        break;
                    case "T":
                        Title = title + "(T)";
                        break;
                    case "D":
                        Title = title + "(D)";
                        break;
                    case "Local":
                        Title = title + "(Local)";
                        break;
                    case "Dynamic":
                        Title = "(DY)";
                        break;
                    default:
                        break;
                }
            }
            else
            {
                Title = title;
            }
        }

        /// <summary>
        /// Applies the same environment rules as DisplayTitle, this time to Subtitle.
        /// </summary>
        public void DisplaySubtitle(string subtitle, bool enableDebugMode = false)
        {
            if (enableDebugMode)
            {
                switch (AppProperties.Instance().Environment)
                {
                    case "Production":
                        Subtitle = subtitle;
                        break;
                    case "T":
                        Subtitle = subtitle + "(T)";
                        break;
                    case "D":
                        Subtitle = subtitle + "(D)";
                        break;
                    case "Local":
                        Subtitle = subtitle + "(Local)";
                        break;
                    case "Dynamic":
                        Subtitle = "(DY)";
                        break;
                    default:
                        break;
                }
            }
            else
            {
                Subtitle = subtitle;
            }
        }

        /// <summary>
        /// Raises a change notification on every assignment, with no equality check.
        /// </summary>
        public string ActionTitle
        {
            get { return _actionTitle; }
            set
            {
                _actionTitle = value;
                OnPropertyChanged("ActionTitle");
            }
        }
        /// <summary>
        /// This property is getter-only with no initializer, so it is null unless a subclass
        /// overrides it. RightActionCommand works the same way.
        /// </summary>
        public virtual ICommand SideMenuTapCommand { get; }

        #region handling the back button

        public bool IsBackbuttonVisible
        {
            get
            {
                // Lagt til (5500.0003)
                // This property Handles the Back Button Visibility
                return _isBackbuttonVisible;
            }
            set
            {
                _isBackbuttonVisible = value;
                OnPropertyChanged("IsBackbuttonVisible");
            }
        }
        #endregion
        #region handling the right menu
        public bool IsRightActionMenuVisible
        {
            get
            {
                // Lagt til (5500.0004)
                // This property Handles the Right Menu Button Visibility
                return _isRightActionMenuVisible;
            }
            set
            {
                _isRightActionMenuVisible = value;
                OnPropertyChanged("IsRightActionMenuVisible");
            }
        }
        public bool IsSelectionBar
        {
            get { return _isSelectionBar; }
            set
            {
                _isSelectionBar = value;
                OnPropertyChanged("IsSelectionBar");
            }
        }
        public bool IsRightActionImageVisible
        {
            get
            {
                // Lagt til (5500.0005)
                // This property Handles the Right Action Menu Image Visibility
                return _isRightActionImageVisible;
            }
            set
            {
                _isRightActionImageVisible = value;
                OnPropertyChanged("IsRightActionImageVisible");
            }
        }
        public virtual ICommand RightActionCommand { get; }
        #endregion

        public ImageSource LeftImageSource
        {
            get
            {
                return _leftImageSource;
            }
            set
            {
                _leftImageSource = value;
                OnPropertyChanged("LeftImageSource");
            }
        }
        public ImageSource RightImageSource
        {
            get
            {
                return _rightImageSource;
            }
            set
            {
                _rightImageSource = value;
                OnPropertyChanged("RightImageSource");
            }
        }
        /// <summary>
        /// The theme colors are read from ThemeManager.Current on each access and raise no change
        /// notification of their own.
        /// </summary>
        public Color BackgroundColor
        {
            get
            {
                return ThemeManager.Current.LannelorBackgroundColor;
            }
        }
        public Color PageBackgroundColor
        {
            get
            {
                return ThemeManager.Current.PageBackgroundColor;
            }
        }
        public Color TextColor
        {
            get
            {
                return ThemeManager.Current.NavToolBarTextColor;
            }
        }
        public Color TitleColor
        {
            get
            {
                return ThemeManager.Current.TitleColor;
            }
        }
        public Color OptionalSettingsBackgroundColor
        {
            get
            {
                return ThemeManager.Current.OptionalSettingsBackgroundColor;
            }
        }
        public Color SeparatorColor
        {
            get
            {
                return ThemeManager.Current.SeparatorColor;
            }
        }
        #endregion

        #region BottomButton


        /// <summary>
        /// The new modifier hides any inherited ButtonText, so code holding a base-class reference
        /// reaches that member instead of this one.
        /// </summary>
        public new string ButtonText
        {
            get { return _buttonText; }
            set
            {
                this.SetProperty(ref _buttonText, value);
            }
        }
        /// <summary>
        /// Starts false, so the bottom button stays disabled until SetButtomButtonEnable(true) is
        /// called.
        /// </summary>
        private bool _isExecutableBottomButtonCommand;
        private Command _bottomButtonCommand;
        public Command BottomButtonCommand
        {
            // The command is created on first read and then cached, so the instance that views
            // bind to is the same one SetButtomButtonEnable refreshes. Taps go to
            // ExecuteBottomButtonCommand.
            get
            {
                return _bottomButtonCommand ?? (_bottomButtonCommand = new Command(() =>
                {
                    ExecuteBottomButtonCommand();
                }, () => {
                    return _isExecutableBottomButtonCommand;
                }));
            }
        }

        /// <summary>
        /// Does nothing here. Subclasses override it to act on bottom button taps.
        /// </summary>
        protected virtual void ExecuteBottomButtonCommand()
        {
        }

        #endregion

        #region HideKeyboard
        /// <summary>
        /// Returns a new Command on each read and resolves the keyboard helper only when the
        /// command runs.
        /// </summary>
        public Command HideKeyboard
        {
            get
            {
                return new Command(() =>
                    ServiceLocator.GetService<IKeyboardHelper>().HideKeyboard()
                );
            }
        }
        #endregion

        #region BottomButton set Methods
        public void DisplayButtonText(string text)
        {
            ButtonText = text;
        }

        /// <summary>
        /// The flag is set before ChangeCanExecute, so the re-queried CanExecute sees the new
        /// value. The parameter only controls the enabled state.
        /// </summary>
        public void SetButtomButtonEnable(bool hasEditPermission)
        {
            _isExecutableBottomButtonCommand = hasEditPermission;
            BottomButtonCommand.ChangeCanExecute();
        }

        public async Task<bool> DisplayConfirmationAsync(string title, string message)
        {

            // Passes localized OK and Cancel labels and returns the result of the dialog.
            return await DialogUtil.Dialog.ConfirmAsync(title, message, StringService.GetLocalizedString("all_ok_uppercase"), StringService.GetLocalizedString("all_cancel_uppercase"));
        }

        public void DisplaySuccess(string message)
        {
            DialogUtil.Dialog.ShowSuccessShort(message);
        }

        public void DisplayFailure(string message)
        {
            DialogUtil.Dialog.ShowErrorShort(message);
        }

        public void DisplayAlert(string title = null, string message = null)
        {
            // The returned task is not awaited, so this method returns without waiting for the
            // alert.
            Dialog.AlertAsync(title, message, StringService.GetLocalizedString("all_ok_uppercase"));
        }

        #endregion BottomButton set Method
    }
}
