/*
 * Builds the welcome walkthrough as a swipeable list of pages and ties it to acceptance of the
 * terms and conditions. The constructor fills PageItemsSource through AddPageViewModels. Before
 * acceptance it adds only a landing item; after acceptance it adds the landing item plus the
 * tutorial pages for the current AppType. A nested template selector picks a first-page view for
 * PageNumber 0 and a shared view for all other items, while Position drives ShowIndicators. Every
 * page carries a command that runs WalkThroughed, and the AboutToLeave flag from the base class
 * guards against leaving twice.
 */
using Core.UI.ViewModels;
using Core.UI.Views.Tutorials.Templates;
using Core.Utility;
using Core.Utility.Messages;
using Core.Utility.Popup;
using Core.Utility.Properties;
using Core.Utility.Services;
using SharedCode.UI.ViewModels.Tutorials;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using SmartRock.Utility;
using Xamarin.Forms;

namespace Core.UI.ViewModels.Tutorials
{
    public class WalkThroughSwipeViewModel : NavigationPageBase
    {
        /// <summary>
        /// Bound by the view to choose each item's template; the public setter lets it be replaced.
        /// </summary>
        public DataTemplateSelector TheTemplateSelector { get; set; } = new WalkThroughTemplateSelector();

        private class WalkThroughTemplateSelector : DataTemplateSelector
        {
            private readonly DataTemplate TemplateFirstView;
            private readonly DataTemplate TemplateRestView;

            public WalkThroughTemplateSelector()
            {
                TemplateFirstView = new DataTemplate(typeof(WelcomeWalkthroughFirstPage));
                TemplateRestView = new DataTemplate(typeof(WelcomeWalkthroughView));
            }

            /// <summary>
            /// Casts the item to WalkThroughViewModel and reads PageNumber. PageNumber 0 picks
            /// WelcomeWalkthroughFirstPage and any other number picks WelcomeWalkthroughView. The
            /// numbered tutorial pages are all given 1 or higher by the Add methods, so they use
            /// the shared view.
            /// </summary>
            protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
            {
                var pageNumber = (item as WalkThroughViewModel)?.PageNumber;
                if (pageNumber.Value == 0)
                    return TemplateFirstView;

                return TemplateRestView;
            }
        }

        /// <summary>
        /// Returns a new Command on every read. Each page view model copies it once at creation, so
        /// all pages end up invoking WalkThroughed.
        /// </summary>
        public Command BtnCommand
        {
            get
            {
                return new Command(() => WalkThroughed());
            }
        }

        /// <summary>
        /// Leaves the walkthrough. If terms are not yet accepted, it records acceptance and makes
        /// the "Main" page the root; otherwise it goes back to the previous page.
        /// </summary>
        private void WalkThroughed()
        {
            // AboutToLeave stops a double tap from starting two navigations. It is cleared at the
            // end so the button works again if the page stays on screen.
            if (AboutToLeave)
                return;
            AboutToLeave = true;

            // Acceptance is stored before navigating, so later reads of IsTermAndConditionAccepted
            // in this class see it as accepted.
            if (!AppProperties.Instance().IsTermAndConditionAccepted)
            {
                AppProperties.Instance().IsTermAndConditionAccepted = true;
                ServiceLocator.GetService<INavigationService>().PushAsyncAsRoot("Main");
            }
            else
            {
                ServiceLocator.GetService<INavigationService>().GoBack();
            }
            AboutToLeave = false;
        }

        /// <summary>
        /// Items in swipe order. Index 0 is always the landing item, because both branches of
        /// AddPageViewModels add it first.
        /// </summary>
        public ObservableCollection<WalkThroughViewModel> PageItemsSource { get; set; } = new ObservableCollection<WalkThroughViewModel>();

        public WalkThroughSwipeViewModel(ContentPage page) : base(page)
        {
            // The page list depends on acceptance as it stands at construction, since
            // AddPageViewModels runs only here.
            AddPageViewModels();

            // Runs on every Appearing, so the check repeats each time the page comes back while
            // terms remain unaccepted. ShowTermAndConditionDialog creates the dialog only once.
            page.Appearing += delegate
             {
                 // Show Term&Condition dialog only when user don't accept it yet
                 if (!AppProperties.Instance().IsTermAndConditionAccepted)
                     ShowTermAndConditionDialog(page);
             };

            // Assigning through the property raises change notifications for both Position and
            // ShowIndicators.
            Position = 0;
        }

        private int _position;
        public int Position
        {
            get
            {
                return _position;
            }
            set
            {
                _position = value;
                OnPropertyChanged(nameof(Position));
                OnPropertyChanged(nameof(ShowIndicators));
            }
        }

        /// <summary>
        /// True only for positions strictly between the landing item and the last item. Example:
        /// SmartRock after acceptance has 8 items (landing plus seven pages), so Count - 2 = 6;
        /// indicators show at positions 1 to 6 and hide at 0 and 7. With only the landing item,
        /// Count - 2 = -1, so they never show.
        /// </summary>
        public bool ShowIndicators
        {
            get
            {
                if (PageItemsSource != null)
                {
                    if (Position != 0 && Position <= PageItemsSource.Count - 2)
                        return true;
                    return false;
                }
                return false;
            }
        }

        // Review terms and conditions
        private PopupDialog _popDialog;
        /// <summary>
        /// If terms are still unaccepted and no dialog exists yet, it creates a PopupTermCondition
        /// and sends a MessagingCenter "message" of type ShowPopup whose ConfirmAction sets Show to
        /// true. If terms are accepted and a dialog exists, the same kind of message carries an
        /// action that hides it. In every other case nothing is sent.
        /// </summary>
        void ShowTermAndConditionDialog(Page page)
        {
            if (AppProperties.Instance().IsTermAndConditionAccepted)
            {
                if (_popDialog != null)
                    MessagingCenter.Send<object, Message>(this, "message", new Message
                    {
                        Type = MessageType.ShowPopup,
                        ConfirmAction = delegate
                        {
                            _popDialog.Show = false;
                        }
                    });
            }
            else
            {
                if (_popDialog == null)
                {
                    // The second argument is 400 when GlobalValues.ModifyView is set and 200
                    // otherwise. Because creation happens only while _popDialog is null, repeated
                    // Appearing events send the message only once.
                    _popDialog = new PopupTermCondition((ContentPage)page, (GlobalValues.ModifyView ? 400 : 200));
                    MessagingCenter.Send<object, Message>(this, "message", new Message
                    {
                        Type = MessageType.ShowPopup,
                        ConfirmAction = delegate
                        {
                            _popDialog.Show = true;
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Opens the terms page modally through the "WebLink" route. Repeat taps are ignored while
        /// AboutToLeave is set.
        /// </summary>
        public ICommand OpenTermsAndConditions
        {
            get
            {
                return new Command(() =>
                {
                    if (!AboutToLeave)
                    {
                        AboutToLeave = true;
                        ServiceLocator.GetService<INavigationService>().NavigateModalAsync("WebLink", "https://www.terms.example/terms-and-conditions/");
                    }
                });
            }
        }

        /// <summary>
        /// Records acceptance, hides the popup and lets DisplayPageUtility set the root page.
        /// _popDialog is used directly, so ShowTermAndConditionDialog must have created it first.
        /// </summary>
        public ICommand CommandAccept
        {
            get
            {
                return new Command(() =>
                {
                    AppProperties.Instance().IsTermAndConditionAccepted = true;
                    _popDialog.Show = false;
                    DisplayPageUtility.SetRootPage();
                });
            }
        }

        /// <summary>
        /// After acceptance the order is landing, the SmartConcrete-only zero page, then pages one
        /// to seven. The calls must keep this order because items appear in insertion order.
        /// </summary>
        private void AddPageViewModels()
        {
            if (!AppProperties.Instance().IsTermAndConditionAccepted)
            {
                AddLandingPageViewModel();
                return;
            }

            // Landing page
            AddLandingPageViewModel();
            // Add Pages
            AddZeroPageViewModel();
            AddFirstPageViewModel();
            AddSecondPageViewModel();
            AddThirdPageViewModel();
            AddForthPageViewModel();
            AddFifthPageViewModel();
            AddSixthPageViewModel();
            AddSeventhPageViewModel();
        }

        /// <summary>
        /// Last page, and the only one with IsNextVisible true. Its number is 8 for SmartConcrete
        /// and 7 otherwise: the zero page takes number 1 in SmartConcrete, which shifts every later
        /// page up by one.
        /// </summary>
        private void AddSeventhPageViewModel()
        {
            var viewModel = new WalkThroughViewModel
            {
                PageNumber = GlobalValues.App == AppType.SmartConcrete ? 8 : 7,
                Title = StringService.GetLocalizedString("walkthrough07_title"),
                Description = StringService.GetLocalizedString("walkthrough07_description"),
                WalkthroughImageSource = "tutorial_walkthrough07.png",
                IsNextVisible = true,
                BtnCommand = BtnCommand
            };
            PageItemsSource.Add(viewModel);
        }

        private void AddSixthPageViewModel()
        {
            // Description is set by the switch below because it differs by AppType.
            var viewModel = new WalkThroughViewModel
            {
                PageNumber = GlobalValues.App == AppType.SmartConcrete ? 7 : 6,
                Title = StringService.GetLocalizedString("walkthrough06_title"),
                WalkthroughImageSource = "tutorial_walkthrough06.png",
                IsNextVisible = false,
                BtnCommand = BtnCommand,
            };

            // SmartRock and SmartConcrete share one description; EvraVel uses its own. Any other
            // AppType leaves Description unset.
            switch (GlobalValues.App)
            {
                case AppType.SmartRock:
                case AppType.SmartConcrete:
                    viewModel.Description = StringService.GetLocalizedString("walkthrough06_description");
                    break;
                case AppType.EvraVel:
                    viewModel.Description = StringService.GetLocalizedString("evravel_walkthrough06_description");
                    break;
            }

            PageItemsSource.Add(viewModel);
        }

        private void AddFifthPageViewModel()
        {
            // Only the number and image are set here; the title and description are chosen by
            // AppType below.
            var viewModel = new WalkThroughViewModel
            {
                PageNumber = GlobalValues.App == AppType.SmartConcrete ? 6 : 5,
                WalkthroughImageSource = "tutorial_walkthrough05.png",
                IsNextVisible = false,
                BtnCommand = BtnCommand
            };

            // EvraVel sets no title or description here, so this page shows only its image.
            switch (GlobalValues.App)
            {
                // SmartConcrete reads its own prefixed keys for both title and description, while
                // SmartRock uses the shared keys.
                case AppType.SmartRock:
                    viewModel.Title = StringService.GetLocalizedString("walkthrough05_title");
                    viewModel.Description = StringService.GetLocalizedString("walkthrough05_description");
                    break;
                case AppType.SmartConcrete:
                    viewModel.Title = StringService.GetLocalizedString("smartconcrete_walkthrough05_title");
                    viewModel.Description = StringService.GetLocalizedString("smartconcrete_walkthrough05_description");
                    break;
                case AppType.EvraVel:
                    break;
            }

            PageItemsSource.Add(viewModel);
        }

        private void AddForthPageViewModel()
        {
            // Same pattern as the sixth page: a shared title, and a description chosen per AppType
            // and left unset for any other AppType.
            var viewModel = new WalkThroughViewModel
            {
                PageNumber = GlobalValues.App == AppType.SmartConcrete ? 5 : 4,
                Title = StringService.GetLocalizedString("walkthrough04_title"),
                WalkthroughImageSource = "tutorial_walkthrough04.png",
                IsNextVisible = false,
                BtnCommand = BtnCommand
            };

            switch (GlobalValues.App)
            {
                case AppType.SmartRock:
                case AppType.SmartConcrete:
                    viewModel.Description = StringService.GetLocalizedString("walkthrough04_description");
                    break;
                case AppType.EvraVel:
                    viewModel.Description = StringService.GetLocalizedString("evravel_walkthrough04_description");
                    break;
            }

            PageItemsSource.Add(viewModel);
        }

        private void AddThirdPageViewModel()
        {
            // The same for every app apart from its number, which is 4 in SmartConcrete and 3
            // otherwise.
            var viewModel = new WalkThroughViewModel
            {
                PageNumber = GlobalValues.App == AppType.SmartConcrete ? 4 : 3,
                Title = StringService.GetLocalizedString("walkthrough03_title"),
                Description = StringService.GetLocalizedString("walkthrough03_description"),
                WalkthroughImageSource = "tutorial_walkthrough03.png",
                IsNextVisible = false,
                BtnCommand = BtnCommand
            };
            PageItemsSource.Add(viewModel);
        }

        private void AddSecondPageViewModel()
        {
            // When the stored SensorType equals TaggSensor, the title and image switch to the tag
            // sensor versions for every app. That title is a format string filled with
            // AppName.GetAppName().
            var viewModel = new WalkThroughViewModel
            {
                PageNumber = GlobalValues.App == AppType.SmartConcrete ? 3 : 2,
                Title = AppProperties.Instance().SensorType == (int)SensorType.TaggSensor ? string.Format(StringService.GetLocalizedString("tag_sensor_tutorial_title"), AppName.GetAppName()) : StringService.GetLocalizedString("walkthrough02_title"),
                WalkthroughImageSource = AppProperties.Instance().SensorType == (int)SensorType.TaggSensor ? "install_two_inches_sensor_3.png" : "tutorial_walkthrough02.png",
                IsNextVisible = false,
                BtnCommand = BtnCommand
            };

            switch (GlobalValues.App)
            {
                case AppType.SmartRock:
                case AppType.SmartConcrete:
                    // The tag sensor text applies only to SmartRock and SmartConcrete; EvraVel
                    // always gets its own description.
                    viewModel.Description = AppProperties.Instance().SensorType == (int)SensorType.TaggSensor ? string.Format(StringService.GetLocalizedString("tag_sensor_install_sr_step_2"), AppName.GetAppName()) : StringService.GetLocalizedString("walkthrough02_description");
                    break;
                case AppType.EvraVel:
                    viewModel.Description = StringService.GetLocalizedString("evravel_walkthrough02_description");
                    break;
            }

            PageItemsSource.Add(viewModel);
        }

        private void AddFirstPageViewModel()
        {
            // PageNumber is 2 in SmartConcrete because the zero page holds 1 there.
            var viewModel = new WalkThroughViewModel
            {
                PageNumber = GlobalValues.App == AppType.SmartConcrete ? 2 : 1,
                Title = StringService.GetLocalizedString("walkthrough01_title"),
                Description = StringService.GetLocalizedString("walkthrough01_description"),
                WalkthroughImageSource = "tutorial_walkthrough01.png",
                IsNextVisible = false,
                BtnCommand = BtnCommand
            };
            PageItemsSource.Add(viewModel);
        }

        private void AddZeroPageViewModel()
        {
            // Other apps get no item here, so their numbering starts with page one at 1.
            if (GlobalValues.App == AppType.SmartConcrete)
            {
                var viewModel = new WalkThroughViewModel
                {
                    PageNumber = 1,
                    Title = StringService.GetLocalizedString("smartconcrete_walkthrough00_title"),
                    Description = StringService.GetLocalizedString("smartconcrete_walkthrough00_description"),
                    WalkthroughImageSource = "tutorial_walkthrough00.png",
                    IsNextVisible = false,
                    BtnCommand = BtnCommand
                };
                PageItemsSource.Add(viewModel);
            }
        }

        private void AddLandingPageViewModel()
        {
            // Only BtnCommand is set. Its PageNumber is whatever WalkThroughViewModel defaults to,
            // and that value decides which template the selector gives it.
            var viewModel = new WalkThroughViewModel
            {
                BtnCommand = BtnCommand,
            };
            PageItemsSource.Add(viewModel);
        }
    }
}
