/*
 * Drives a swipeable tutorial or marketing carousel from one of three data-passing objects. Each
 * constructor stores its data-passing object and runs the matching setup. Setup casts that object
 * to a router, takes its DataStore as the interactor, hands the router and this presenter to the
 * interactor, then asks it to load pages and update the title. DisplayTutorialsInForm fills
 * PageItemsSource. Position tracks the visible page and drives ButtonText and ShowIndicators.
 * OkCommand moves to the next page or, on the last one, finishes through the interactor.
 */
#region

using Core.UI.Scene.SR3Tutorials;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.Properties;
using Core.Utility.Services;
using SharedCode.UI.Models;
using SharedCode.UI.Scene.SR3Tutorials.Routers;
using SharedCode.UI.Scene.SR3Tutorials.Templates;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

#endregion

namespace Core.UI.Scene.SR3Tutorials {

    public class TutorialsPresenter : PresenterBase, TutorialsDisplayLogic {

        #region Public Fields

        public NewSensorTutorialsDataPassing NewSensorDataPassing { get; set; }

        public TagSensorTutorialDataPassing TagSensorDataPassing { get; set; }

        public SR3MarketingDataPassing SR3MarketingDataPassing { get; set; }

        public NewSensorTutorialsRoutingLogic NewSensorRouter { get; set; }

        public TagSensorTutorialRoutingLogic TagSensorRouter { get; set; }

        public SR3MarketingRoutingLogic SR3MarketingRouter { get; set; }

        public TutorialsBusinessLogic Interactor { get; set; }

        /// <summary>
        /// Items are only appended here, never cleared, so every page delivered to this presenter
        /// stays in the carousel.
        /// </summary>
        public ObservableCollection<TutorialsFormFields> PageItemsSource { get; set; } = new ObservableCollection<TutorialsFormFields>();

        public TutorialsDataStore DataStore { get; set; }

        public DataTemplateSelector TheTemplateSelector {
            get {
                return _theTemplateSelector;
            }

            set {
                SetProperty(ref _theTemplateSelector, value);
            }
        }

        /// <summary>
        /// Picks each carousel page's view from its PageKey unless a different selector is
        /// assigned.
        /// </summary>
        private DataTemplateSelector _theTemplateSelector = new SwipeViewTemplateSelector();

        #endregion Public Fields

        #region Private fields

        private TutorialsFormFields _formFields = new TutorialsFormFields();

        private bool _isDontShowAgainVisible;

        private bool _isDontShowMeAgainChecked;

        private int _position;

        #endregion Private fields

        #region Constructors

        /// <summary>
        /// The data-passing object is stored before setup because the setup method reads it. The
        /// other two constructors follow the same pattern.
        /// </summary>
        public TutorialsPresenter(NewSensorTutorialsDataPassing dataPassing) {
            NewSensorDataPassing = dataPassing;
            SetupNewSensorTutorial();
        }

        public TutorialsPresenter(TagSensorTutorialDataPassing dataPassing) {
            TagSensorDataPassing = dataPassing;
            SetupTagSensorTutorial();
        }

        public TutorialsPresenter(SR3MarketingDataPassing dataPassing) {
            SR3MarketingDataPassing = dataPassing;
            SetupSR3Marketing();
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Each read builds a new Command. The Task from ExecuteOkCommand is not awaited, so the
        /// command returns at its first await, for example during the iOS delay.
        /// </summary>
        public Command OkCommand => new Command(() => {
            ExecuteOkCommand();
        });

        public Command DontShowMeAgainCommand => new Command(() => {
            ExecuteDontShowMeAgainCommand();
        });

        public TutorialsFormFields TutorialsFields {
            get { return _formFields; }
            set {
                _formFields = value;
                OnPropertyChanged("TutorialsFields");
            }
        }

        public bool IsDontShowAgainVisible {
            get { return _isDontShowAgainVisible; }
            set {
                _isDontShowAgainVisible = value;
                OnPropertyChanged("IsDontShowAgainVisible");
            }
        }

        public bool IsDontShowMeAgainChecked {
            get { return _isDontShowMeAgainChecked; }
            set {
                _isDontShowMeAgainChecked = value;
                OnPropertyChanged("IsDontShowMeAgainChecked");
            }
        }

        /// <summary>
        /// ShowIndicators and ButtonText are computed from Position, so their change is announced
        /// here too, letting bindings refresh them.
        /// </summary>
        public int Position {
            get { return _position; }
            set {
                _position = value;
                OnPropertyChanged("Position");
                OnPropertyChanged("ShowIndicators");
                OnPropertyChanged("ButtonText");
            }
        }

        /// <summary>
        /// For example, three pages show indicators and a single page does not.
        /// </summary>
        public bool ShowIndicators {
            get {
                return PageItemsSource != null && PageItemsSource.Count > 1;
            }
        }

        /// <summary>
        /// With three pages, Positions 0 and 1 give the "next" text and Position 2 gives "got it".
        /// With no pages, Count - 1 is -1, so Position 0 already gives "got it".
        /// </summary>
        public string ButtonText {
            get {
                return PageItemsSource != null && Position < PageItemsSource.Count - 1 ? StringService.GetLocalizedString("all_next") : StringService.GetLocalizedString("all_got_it");
            }
        }

        #endregion Public Properties

        #region Private Methods

        /// <summary>
        /// Advances one page until the last one. On the last page it runs the closing path instead.
        /// </summary>
        private async Task ExecuteOkCommand() {
            if (Position < PageItemsSource.Count - 1) {
                Position = Position + 1;
            }
            else {
                // Only on iOS does this wait half a second before saving and calling OK.
                if (Device.RuntimePlatform == Device.iOS) {
                    await Task.Delay(500);
                }

                // The preference is saved only when the box is checked, and always before OK is
                // called.
                if (IsDontShowMeAgainChecked) {
                    Interactor?.SaveDontShowMeAgainProperty();
                }

                Interactor?.OK();
            }
        }

        /// <summary>
        /// Flips the checkbox state, so two taps return it to where it started.
        /// </summary>
        private void ExecuteDontShowMeAgainCommand() {
            IsDontShowMeAgainChecked = !IsDontShowMeAgainChecked;
        }

        private void SetupNewSensorTutorial() {
            // The as cast gives a null router if the data-passing object does not implement the
            // routing interface.
            NewSensorRouter = NewSensorDataPassing as NewSensorTutorialsRoutingLogic;

            DataStore = NewSensorDataPassing.DataStore;

            // DataStore must also implement TutorialsBusinessLogic, because the next two
            // assignments dereference Interactor directly.
            Interactor = DataStore as TutorialsBusinessLogic;

            Interactor.NewSensorTutorialRouter = NewSensorRouter;
            // The presenter is attached before LoadTutorials runs, so the interactor has a
            // presenter during loading.
            Interactor.Presenter = this;

            Interactor?.LoadTutorials();

            Interactor?.UpdateTitle();
        }

        private void SetupTagSensorTutorial() {
            // Same wiring as the new-sensor setup, except the router goes to the tag-sensor slot
            // on the interactor.
            TagSensorRouter = TagSensorDataPassing as TagSensorTutorialRoutingLogic;

            DataStore = TagSensorDataPassing.DataStore;

            Interactor = DataStore as TutorialsBusinessLogic;

            Interactor.TagSensorTutorialRouter = TagSensorRouter;
            Interactor.Presenter = this;

            Interactor?.LoadTutorials();

            Interactor?.UpdateTitle();
        }

        private void SetupSR3Marketing() {
            // Same wiring again, except the router goes to the marketing slot.
            SR3MarketingRouter = SR3MarketingDataPassing as SR3MarketingRoutingLogic;

            DataStore = SR3MarketingDataPassing.DataStore;

            Interactor = DataStore as TutorialsBusinessLogic;

            Interactor.SR3MarketingRouter = SR3MarketingRouter;
            Interactor.Presenter = this;

            Interactor?.LoadTutorials();

            Interactor?.UpdateTitle();
        }

        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// Resets to the first page and then appends the given pages. Calling this twice with the
        /// same pages adds them twice.
        /// </summary>
        public void DisplayTutorialsInForm(ObservableCollection<TutorialsFormFields> formFieldsCollection) {
            Position = 0;

            foreach (var item in formFieldsCollection) {
                PageItemsSource.Add(item);
            }
        }

        #endregion Public Methods
    }

    /// <summary>
    /// Maps each carousel item to one of two view templates. Both templates are built once in the
    /// constructor and reused for every page.
    /// </summary>
    internal class SwipeViewTemplateSelector : DataTemplateSelector {
        private readonly DataTemplate TutorialViews;
        private readonly DataTemplate MarketingViews;

        public SwipeViewTemplateSelector() {
            TutorialViews = new DataTemplate(typeof(TagSensorTutorialView));
            MarketingViews = new DataTemplate(typeof(SR3MarketingView));
        }


        protected override DataTemplate OnSelectTemplate(object item, BindableObject container) {
            // The direct cast throws if an item is not TutorialsFormFields.
            var tutorial = (TutorialsFormFields) item;

            // PageKey 0, 1 or 2 gets the tutorial view, and any other key, such as 3 or -1, gets
            // the marketing view.
            if (tutorial.PageKey == 2 || tutorial.PageKey == 1 || tutorial.PageKey == 0) {
                return TutorialViews;
            }

            return MarketingViews;
        }
    }

    public class TutorialsFormFields : ObservableObject {

        /// <summary>
        /// A static list shared by all instances. It is read from AppProperties once, when the type
        /// is first used.
        /// </summary>
        public static List<int> DontShowPageKeys { get; set; } = AppProperties.Instance().SR3TutorialPreferences;

        #region Private Fields

        private string _description_title;
        private string _description_message;
        private string _description__sub_message;
        private string _description_link;

        private ImageSource _image;

        #endregion Private Fields

        #region Public Properties

        public string Description_Title {
            get { return _description_title; }
            set {
                _description_title = value;
                OnPropertyChanged("Description_Title");
            }
        }

        public string Description_Message {
            get { return _description_message; }
            set {
                _description_message = value;
                OnPropertyChanged("Description_Message");
            }
        }

        public string Description_Sub_Message {
            get { return _description__sub_message; }
            set {
                _description__sub_message = value;
                OnPropertyChanged("Description_Sub_Message");
            }
        }

        public string Description_Link {
            get { return _description_link; }
            set {
                _description_link = value;
                OnPropertyChanged("Description_Link");
            }
        }

        /// <summary>
        /// These colours are read from the current theme on each get and raise no change
        /// notification, so bindings see a theme change only when they read again.
        /// </summary>
        public Color BackgroundColor {
            get {
                return ThemeManager.Current.LannelorBackgroundColor;
            }
        }

        public Color PageBackgroundColor {
            get {
                return ThemeManager.Current.PageBackgroundColor;
            }
        }

        public Color TitleColor {
            get {
                return ThemeManager.Current.TitleColor;
            }
        }

        public ImageSource Image {
            get => _image;
            set => SetProperty(ref _image, value);
        }

        private int _pageKey;

        /// <summary>
        /// The template selector reads this key, so setting it after a page is displayed does not
        /// switch that page's view.
        /// </summary>
        public int PageKey {
            get => _pageKey;
            set {
                _pageKey = value;
                OnPropertyChanged("PageKey");
            }
        }

        private Command _openMarketingLink;

        public Command OpenMarketingLink {
            get { return _openMarketingLink; }
            set {
                _openMarketingLink = value;
                OnPropertyChanged("OpenMarketingLink");
            }
        }

        #endregion Public Properties
    }
}
