/*
 * Builds the list of tutorial entries that the help screen binds to, then opens the chosen
 * tutorial when an entry is tapped. The constructor fills AllItems once. Each entry carries its
 * own command, and every command is guarded by the shared AboutToLeave flag. That flag is set just
 * before a page is pushed and cleared again when the pushed page disappears. As a result, rapid
 * repeated taps open only one tutorial at a time. Most entries open a TutorialSwipeView for one
 * TutorialSwipeViewModel.TutorialPages value, while the last entry opens a WalkThroughSwipeView.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Core.UI.Views.Tutorials;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.Properties;
using Core.Utility.Services;
using Xamarin.Forms;

namespace Core.UI.ViewModels.Tutorials
{
    public class TutorialListViewModel : NavigationPageBase
    {
        /// <summary>
        /// The page passed to the constructor, kept so that each entry's command can push onto its
        /// Navigation stack.
        /// </summary>
        private ContentPage _page;
        private ICommand _tutorialItemSelectedCommand;

        /// <summary>
        /// Created at declaration, so the constructor can Clear and Add on it directly without
        /// going through the AllItems setter.
        /// </summary>
        private ObservableCollection<TextMenuItem> _allItems = new ObservableCollection<TextMenuItem>();

        /// <summary>
        /// Parent constructor
        /// </summary>
        public TutorialListViewModel(ContentPage page) : base(page)
        {
            this._page = page;



            // Sets the toolbar heading of the list page to the localized "all_help" string.
            this.InitializeToolBar(StringService.GetLocalizedString("all_help"));

            // Empties the list so that the entries appear exactly in the order they are added
            // below.
            this.AllItems.Clear();

            // Every entry shares the same arrow image and border settings and differs only in its
            // title and in what its command pushes.
            this.AllItems.Add(new TextMenuItem
            {
                Title = StringService.GetLocalizedString("tutorial_tag_a_sensor"),
                IsImageVisible = true,
                MenuImageSource = "faq_rightarrowicon.png",
                IsBorderVisible = true,

                Command = new Command(() =>
                {
                    // AboutToLeave is shared by all the entry commands, so while one tutorial is
                    // opening or open, taps on any entry do nothing.
                    if (!AboutToLeave)
                    {
                        // The flag is set before PushAsync so that a second tap arriving during
                        // the push is already blocked.
                        AboutToLeave = true;
                        TutorialSwipeView view = new TutorialSwipeView(TutorialSwipeViewModel.TutorialPages.TagASensor);
                        // The push is not awaited, so the Disappearing handler below is attached
                        // right after the push starts.
                        _page.Navigation.PushAsync(view);
                        // The flag is cleared only when the pushed tutorial page leaves the
                        // screen. After that, the entries become usable again.
                        view.Disappearing += (sender, e) =>
                        {
                            AboutToLeave = false;
                        };
                    }
                })
            });

            // The concrete-mix entry exists only for the SmartRock app type. The list therefore
            // has 7 entries for SmartRock and 6 for every other app type, and the entries after it
            // shift by one place.
            if (GlobalValues.App == AppType.SmartRock)
            {
                this.AllItems.Add(new TextMenuItem
                {
                    Title = StringService.GetLocalizedString("tutorial_create_a_concrete_mix"),
                    IsImageVisible = true,
                    MenuImageSource = "faq_rightarrowicon.png",
                    IsBorderVisible = true,

                    Command = new Command(() =>
                    {
                        if (!AboutToLeave)
                        {
                            AboutToLeave = true;
                            TutorialSwipeView view = new TutorialSwipeView(TutorialSwipeViewModel.TutorialPages.CreateAConcreteMix);
                            _page.Navigation.PushAsync(view);
                            view.Disappearing += (sender, e) =>
                            {
                                AboutToLeave = false;
                            };
                        }
                    })
                });
            }

            // Opens the threshold tutorial, using the same guard-and-reset pattern as the first
            // entry.
            this.AllItems.Add(new TextMenuItem
            {
                Title = StringService.GetLocalizedString("tutorial_set_sensor_parameter_thresholds"),
                IsImageVisible = true,
                MenuImageSource = "faq_rightarrowicon.png",
                IsBorderVisible = true,

                Command = new Command(() =>
                {
                    if (!AboutToLeave)
                    {
                        AboutToLeave = true;
                        TutorialSwipeView view = new TutorialSwipeView(TutorialSwipeViewModel.TutorialPages.SetParameterThreshold);
                        _page.Navigation.PushAsync(view);
                        view.Disappearing += (sender, e) =>
                        {
                            AboutToLeave = false;
                        };
                    }
                })
            });

            // Opens the import tutorial. On iOS it has three pages, and on other platforms it has
            // two.
            this.AllItems.Add(new TextMenuItem
            {
                Title = StringService.GetLocalizedString("tutorial_import_a_project"),
                IsImageVisible = true,
                MenuImageSource = "faq_rightarrowicon.png",
                IsBorderVisible = true,

                Command = new Command(() =>
                {
                    if (!AboutToLeave)
                    {
                        AboutToLeave = true;
                        TutorialSwipeView view = new TutorialSwipeView(TutorialSwipeViewModel.TutorialPages.ImportProject);
                        _page.Navigation.PushAsync(view);
                        view.Disappearing += (sender, e) =>
                        {
                            AboutToLeave = false;
                        };
                    }
                })
            });

            // Opens the share-project tutorial, using the same guard pattern.
            this.AllItems.Add(new TextMenuItem
            {
                Title = StringService.GetLocalizedString("tutorial_share_a_project"),
                IsImageVisible = true,
                MenuImageSource = "faq_rightarrowicon.png",
                IsBorderVisible = true,

                Command = new Command(() =>
                {
                    if (!AboutToLeave)
                    {
                        AboutToLeave = true;
                        TutorialSwipeView view = new TutorialSwipeView(TutorialSwipeViewModel.TutorialPages.ShareProject);
                        _page.Navigation.PushAsync(view);
                        view.Disappearing += (sender, e) =>
                        {
                            AboutToLeave = false;
                        };
                    }
                })
            });

            // Opens the report tutorial, using the same guard pattern.
            this.AllItems.Add(new TextMenuItem
            {
                Title = StringService.GetLocalizedString("tutorial_generate_and_send_a_report"),
                IsImageVisible = true,
                MenuImageSource = "faq_rightarrowicon.png",
                IsBorderVisible = true,

                Command = new Command(() =>
                {
                    if (!AboutToLeave)
                    {
                        AboutToLeave = true;
                        TutorialSwipeView view = new TutorialSwipeView(TutorialSwipeViewModel.TutorialPages.SendReport);
                        _page.Navigation.PushAsync(view);
                        view.Disappearing += (sender, e) =>
                        {
                            AboutToLeave = false;
                        };
                    }
                })
            });

            // The welcome walkthrough pushes a separate WalkThroughSwipeView instead of a
            // TutorialSwipeView built from the WelcomeWalkthrough enum value.
            this.AllItems.Add(new TextMenuItem
            {
                Title = StringService.GetLocalizedString("tutorial_welcome_walkthrough"),
                IsImageVisible = true,
                MenuImageSource = "faq_rightarrowicon.png",
                IsBorderVisible = true,

                Command = new Command(() =>
                {
                    if (!AboutToLeave)
                    {
                        AboutToLeave = true;
                        // The variable is typed WalkThroughSwipeView, so its Disappearing event
                        // resets the same shared flag as the other entries do.
                        var view = new WalkThroughSwipeView();
                        _page.Navigation.PushAsync(view);
                        view.Disappearing += (sender, e) =>
                        {
                            AboutToLeave = false;
                        };
                    }
                })
            });
        }




        /// <summary>
        /// The list the view binds to. Assigning a new collection raises a change notification for
        /// "AllItems", while adding to or removing from the current collection is reported by the
        /// ObservableCollection itself.
        /// </summary>
        public ObservableCollection<TextMenuItem> AllItems
        {
            get { return this._allItems; }
            set
            {
                this._allItems = value;
                this.OnPropertyChanged("AllItems");
            }
        }


        /// <summary>
        /// A bindable command property. Its setter raises a change notification so that any binding
        /// picks up a newly assigned command.
        /// </summary>
        public ICommand TutorialItemSelectedCommand
        {
            get { return this._tutorialItemSelectedCommand; }
            set
            {
                this._tutorialItemSelectedCommand = value;
                this.OnPropertyChanged("TutorialItemSelectedCommand");
            }
        }
    }
}
