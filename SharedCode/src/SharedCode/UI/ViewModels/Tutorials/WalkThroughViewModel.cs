/*
 * Provides the bindable state of a walkthrough page. The caller sets the page number, title,
 * description, image and button command, while the welcome text and image are chosen from the
 * running app type. Next and skip visibility depend on whether terms and conditions were accepted,
 * which AppProperties is asked on each access. Until acceptance, both flags end up false whatever
 * is assigned.
 */
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.Properties;
using Core.Utility.Services;
using Xamarin.Forms;


namespace SharedCode.UI.ViewModels.Tutorials
{
    public class WalkThroughViewModel : ObservableObject
    {
        #region getters and setters
        int _pageNumber;
        string _title;
        string _description;
        ImageSource _walkthroughImageSource;
        bool _isNextVisible;

        bool _isSkipVisible;

        Command _btnCommand;    

        public WalkThroughViewModel()
        {
        }

        /// <summary>
        /// Raises a change notification on every assignment, with no equality check.
        /// </summary>
        public int PageNumber
        {
            set
            {
                _pageNumber = value;
                OnPropertyChanged("PageNumber");
            }
            get
            {
                return _pageNumber;
            }
        }

        /// <summary>
        /// Picks a localized app name from GlobalValues.App and passes it as the argument of the
        /// walkthrough_thank_you string. An unlisted app type passes an empty name.
        /// </summary>
        public string welcomeText
        {
            get
            {
                string title = "";
                switch (GlobalValues.App)
                {
                    case AppType.SmartSensor:
                        title = (StringService.GetLocalizedString("all_app_name_smartrock"));
                        break;
                    case AppType.SmartConcrete:
                        title = (StringService.GetLocalizedString("all_app_name_smartconcrete"));
                        break;
                    case AppType.BlueApp:
                        title = (StringService.GetLocalizedString("all_app_name_evravel"));
                        break;
                    default:
                        break;

                }
                return StringService.GetLocalizedString("walkthrough_thank_you", title);
            }
        }
        /// <summary>
        /// Every branch, the default included, returns the same image file name.
        /// </summary>
        public ImageSource imageSource
        {
            get
            {
                switch (GlobalValues.App)
                {
                    case AppType.SmartSensor:
                        return ((ImageSource)"splashscreen_sensorimage.png");
                    case AppType.SmartConcrete:
                        return ((ImageSource)"splashscreen_sensorimage.png");
                    case AppType.BlueApp:
                        return ((ImageSource)"splashscreen_sensorimage.png");
                    default:
                        return ((ImageSource)"splashscreen_sensorimage.png");

                }
            }
        }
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
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                this.SetProperty(ref _description, value);
            }
        }

        public ImageSource WalkthroughImageSource
        {
            get
            {
                return _walkthroughImageSource;
            }
            set
            {
                this.SetProperty(ref _walkthroughImageSource, value);
            }
        }

        public bool IsNextVisible
        {
            get
            {
                return _isNextVisible;
            }
            set
            {
                // Stores the value masked by terms acceptance, and sets IsSkipVisible from the
                // opposite of the raw value. With terms accepted, setting true gives next true and
                // skip false. Without acceptance, both end false. Neither setter raises a change
                // notification.
                _isNextVisible = value && IsHelpSectionVisible;
                IsSkipVisible = !value;
            }
        }

        public bool IsSkipVisible
        {
            get
            {
                return _isSkipVisible;
            }
            set
            {
                _isSkipVisible = value && IsHelpSectionVisible;
            }
        }
        /// <summary>
        /// Has no stored value and is read from AppProperties on every access.
        /// </summary>
        public bool IsHelpSectionVisible
        {
            get
            {
                return AppProperties.Instance().IsTermAndConditionAccepted;
            }
        }

        public Command BtnCommand
        {
            get
            {
                return _btnCommand;
            }
            set
            {
                this.SetProperty(ref _btnCommand, value);
            }
        }
        #endregion
    }
}
