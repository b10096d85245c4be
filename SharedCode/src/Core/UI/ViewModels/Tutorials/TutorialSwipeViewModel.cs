/*
 * Builds the pages of one swipeable tutorial and tracks which page is showing. The constructor
 * picks an Init method from the requested TutorialPages value. That method sets the toolbar header
 * and fills PageItemsSource in swipe order. Every page receives the same bottom-button command,
 * which leaves the tutorial through GoToRootPage under the AboutToLeave guard. Position is kept by
 * the bound view, and ShowIndicators is derived from Position and the page count, so the Position
 * setter also raises a change notification for ShowIndicators.
 */
using System.Collections.ObjectModel;
using Core.Utility;
using System;
using SharedCode.UI.ViewModels.Tutorials;
using Core.Utility.Properties;
using Core.Utility.Services;
using Xamarin.Forms;

namespace Core.UI.ViewModels.Tutorials
{
    public class TutorialSwipeViewModel : NavigationPageBase
    {
        /// <summary>
        /// Selects which page set the constructor builds. WelcomeWalkthrough has no case in the
        /// constructor switch, so it falls to the default branch.
        /// </summary>
        public enum TutorialPages
        {
            TagASensor,
            CreateAConcreteMix,
            SetParameterThreshold,
            ImportProject,
            ShareProject,
            SendReport,
            WelcomeWalkthrough
        }

        /// <summary>
        /// Holds the tutorial pages in display order. ShowIndicators compares Position against this
        /// collection's Count.
        /// </summary>
        public ObservableCollection<TutorialItemViewModel> PageItemsSource { get; set; } = new ObservableCollection<TutorialItemViewModel>();

        /// <summary>
        /// Filled in by the chosen Init method and read only after the switch, when the toolbar is
        /// initialized.
        /// </summary>
        private string tutorialHeader = "";
        /// <summary>
        /// A single command instance shared by every page that any Init method adds.
        /// </summary>
        private Command bottomBtnCommand;
        /// <summary>
        /// The field initializer runs before the constructor body, so appName is already set when
        /// the Init methods pass it to String.Format.
        /// </summary>
        private string appName = AppName.GetAppName();
        
        public TutorialSwipeViewModel(ContentPage page, TutorialPages tutorialPage) : base(page)
        {
            // Sets Position before any page exists. With Count 0, ShowIndicators evaluates to
            // false at this point.
            Position = 0;
            
            // The command is created before the switch because each Init method copies it into the
            // pages it adds.
            bottomBtnCommand = new Command(() =>
            {
                GoToRootPage();
            });

            // Exactly one Init method runs. Each one sets tutorialHeader and adds that tutorial's
            // pages.
            switch (tutorialPage)
            {
                case TutorialPages.TagASensor:  InitForTagASensor();            break;
                case TutorialPages.CreateAConcreteMix:  InitForCreateConcrete();        break;
                case TutorialPages.SetParameterThreshold:   InitForParameterThreshold();     break;
                case TutorialPages.ImportProject:    InitForImportProject();         break;
                case TutorialPages.ShareProject:    InitForShareProject();          break;
                case TutorialPages.SendReport:  InitForSendReport();            break;
                // For WelcomeWalkthrough or any other unmatched value, the constructor returns
                // early. InitializeToolBar is skipped and PageItemsSource stays empty.
                default:    return;
            }

            // Runs after the switch so the toolbar receives the header the chosen Init method just
            // set.
            this.InitializeToolBar(tutorialHeader);
        }

        /// <summary>
        /// Has two page sequences chosen by AppProperties.Instance().SensorType. Both sequences
        /// contain eight pages, and some pages appear in both.
        /// </summary>
        private void InitForTagASensor()
        {
            tutorialHeader = StringService.GetLocalizedString("tag_sensor01_title");
            PageItemsSource.Clear();

            // When SensorType equals 1, the sequence mixes app-name-formatted steps with the
            // shared tagging pages 02 and 04.
            if (AppProperties.Instance().SensorType == 1)
            {
                // The format string receives appName twice, once for each of its first two
                // placeholders.
                PageItemsSource.Add(new TutorialItemViewModel()
                {
                    description = String.Format(StringService.GetLocalizedString("new_sensor_activation_sr3_step_1"), appName, appName),
                    backgroundImage = "activate_sensor_3.png",
                    BottomButtonCommand = bottomBtnCommand
                });
                PageItemsSource.Add(new TutorialItemViewModel()
                {
                    description = StringService.GetLocalizedString("tag_sensor02_description"),
                    backgroundImage = "tutorial_tagging02.png",
                    BottomButtonCommand = bottomBtnCommand
                });
                PageItemsSource.Add(new TutorialItemViewModel()
                {
                    description = String.Format(StringService.GetLocalizedString("new_sensor_activation_sr3_step_3"), appName),
                    backgroundImage = "scan_barcode_sensor_3.png",
                    BottomButtonCommand = bottomBtnCommand
                });
                PageItemsSource.Add(new TutorialItemViewModel()
                {
                    description = StringService.GetLocalizedString("tag_sensor04_description"),
                    backgroundImage = "tutorial_tagging04.png",
                    BottomButtonCommand = bottomBtnCommand
                });
                PageItemsSource.Add(new TutorialItemViewModel()
                {
                    description = String.Format(StringService.GetLocalizedString("tag_sensor_install_sr_step_1"), appName),
                    backgroundImage = "write_label_sensor_3.png",
                    BottomButtonCommand = bottomBtnCommand
                });
                PageItemsSource.Add(new TutorialItemViewModel()
                {
                    description = String.Format(StringService.GetLocalizedString("tag_sensor_install_sr_step_2"), appName),
                    backgroundImage = "install_two_inches_sensor_3.png",
                    BottomButtonCommand = bottomBtnCommand
                });
                PageItemsSource.Add(new TutorialItemViewModel()
                {
                    description = String.Format(StringService.GetLocalizedString("tag_sensor_install_sr3_step_3"), appName),
                    backgroundImage = "strap_sensor_3.png",
                    BottomButtonCommand = bottomBtnCommand
                });
                // This is the last page of this sequence, and the only one here that sets
                // isVisible to true.
                PageItemsSource.Add(new TutorialItemViewModel()
                {
                    description = StringService.GetLocalizedString("tag_sensor_install_sr3_step_4"),
                    backgroundImage = "secure_temp_probe_sensor_3.png",
                    BottomButtonCommand = bottomBtnCommand,
                    isVisible = true
                });
            }
            else 
            { 
                // For any SensorType other than 1, the tutorial shows tagging pages 01 to 05
                // followed by a sixth page whose text depends on the app type.
                PageItemsSource.Add(new TutorialItemViewModel()
                {
                    description = StringService.GetLocalizedString("tag_sensor01_description"),
                    backgroundImage = "tutorial_tagging01.png",
                    BottomButtonCommand = bottomBtnCommand
                });
                PageItemsSource.Add(new TutorialItemViewModel()
                {
                    description = StringService.GetLocalizedString("tag_sensor02_description"),
                    backgroundImage = "tutorial_tagging02.png",
                    BottomButtonCommand = bottomBtnCommand
                });
                PageItemsSource.Add(new TutorialItemViewModel()
                {
                    description = StringService.GetLocalizedString("tag_sensor03_description"),
                    backgroundImage = "tutorial_tagging03.png",
                    BottomButtonCommand = bottomBtnCommand
                });
                PageItemsSource.Add(new TutorialItemViewModel()
                {
                    description = StringService.GetLocalizedString("tag_sensor04_description"),
                    backgroundImage = "tutorial_tagging04.png",
                    BottomButtonCommand = bottomBtnCommand
                });
                PageItemsSource.Add(new TutorialItemViewModel()
                {
                    description = StringService.GetLocalizedString("tag_sensor05_description"),
                    backgroundImage = "tutorial_tagging05.png",
                    BottomButtonCommand = bottomBtnCommand
                });

                // Starts as string.Empty and stays so for any app type not listed below, which
                // gives the sixth page an empty description.
                var sixthTagSensorDescriptionText = string.Empty;
                switch (GlobalValues.App)
                {
                    case AppType.SmartRock:
                    case AppType.SmartConcrete:
                        sixthTagSensorDescriptionText = StringService.GetLocalizedString("tag_sensor06_description");
                        break;
                    case AppType.EvraVel:
                        sixthTagSensorDescriptionText = StringService.GetLocalizedString("evravel_tag_sensor06_description");
                        break;
                }
            
                
                // As in the other sequence, only this last page sets isVisible to true.
                PageItemsSource.Add(new TutorialItemViewModel()
                {
                    description = sixthTagSensorDescriptionText,
                    backgroundImage = "tutorial_tagging06.png",
                    BottomButtonCommand = bottomBtnCommand,
                    isVisible = true
               
                });   
            }
        }

        /// <summary>
        /// Builds four pages. Only the fourth has isVisible true, and the others set it false
        /// explicitly.
        /// </summary>
        private void InitForCreateConcrete()
        {
            tutorialHeader = StringService.GetLocalizedString("tag_concrete01_title");
            
            PageItemsSource.Add(new TutorialItemViewModel()
            {
                description = StringService.GetLocalizedString("create_concrete01_description"),
                backgroundImage = "tutorial_mix01.png",
                BottomButtonCommand = bottomBtnCommand,
                isVisible = false
            });
            PageItemsSource.Add(new TutorialItemViewModel()
            {
                description = StringService.GetLocalizedString("create_concrete02_description"),
                backgroundImage = "tutorial_mix02.png",
                BottomButtonCommand = bottomBtnCommand,
                isVisible = false
            });
            PageItemsSource.Add(new TutorialItemViewModel()
            {
                description = StringService.GetLocalizedString("create_concrete03_description"),
                backgroundImage = "tutorial_mix03.png",
                BottomButtonCommand = bottomBtnCommand,
                isVisible = false
            });
            PageItemsSource.Add(new TutorialItemViewModel()
            {
                description = StringService.GetLocalizedString("create_concrete04_description"),
                backgroundImage = "tutorial_mix04.png",
                BottomButtonCommand = bottomBtnCommand,
                isVisible = true
            });
        }

        /// <summary>
        /// Builds four threshold pages. Only the third page's text depends on the app type.
        /// </summary>
        private void InitForParameterThreshold()
        {
            tutorialHeader = StringService.GetLocalizedString("set_parameter01_title");

            PageItemsSource.Add(new TutorialItemViewModel()
            {
                description = StringService.GetLocalizedString("set_parameter01_description"),
                backgroundImage = "tutorial_thresholds01.png",
                BottomButtonCommand = bottomBtnCommand,
                isVisible = false
            });
            PageItemsSource.Add(new TutorialItemViewModel()
            {
                description = StringService.GetLocalizedString("set_parameter02_description"),
                backgroundImage = "tutorial_thresholds02.png",
                BottomButtonCommand = bottomBtnCommand,
                isVisible = false
            });


            // Remains string.Empty for app types other than SmartRock, SmartConcrete and EvraVel.
            var setParameter03Description = string.Empty;
            switch (GlobalValues.App)
            {
                case AppType.SmartRock:
                case AppType.SmartConcrete:
                    setParameter03Description = StringService.GetLocalizedString("set_parameter03_description");
                    break;
                case AppType.EvraVel:
                    setParameter03Description = StringService.GetLocalizedString("evravel_set_parameter03_description");
                    break;
            }
            
            PageItemsSource.Add(new TutorialItemViewModel()
            {
                description = setParameter03Description,
                backgroundImage = "tutorial_thresholds03.png",
                BottomButtonCommand = bottomBtnCommand,
                isVisible = false
            });
            PageItemsSource.Add(new TutorialItemViewModel()
            {
                description = StringService.GetLocalizedString("set_parameter04_description"),
                backgroundImage = "tutorial_thresholds04.png",
                BottomButtonCommand = bottomBtnCommand,
                isVisible = true
            });
        }

        /// <summary>
        /// Builds three pages on iOS and two on other platforms. In every case, only the final page
        /// sets isVisible to true.
        /// </summary>
        private void InitForImportProject()
        {
            tutorialHeader = StringService.GetLocalizedString("import_project01_title");

            PageItemsSource.Add(new TutorialItemViewModel()
            {
                description = StringService.GetLocalizedString("import_project01_description"),
                backgroundImage = "tutorial_import01.png",
                BottomButtonCommand = bottomBtnCommand,
                isVisible = false
            });


            // The platform check is Device.RuntimePlatform against Device.iOS, so Android and any
            // other platform take the else branch.
            if (Device.RuntimePlatform == Device.iOS)
            {
                PageItemsSource.Add(new TutorialItemViewModel()
                {
                    description = StringService.GetLocalizedString("import_project02_description"),
                    backgroundImage = "tutorial_import02.png",
                    BottomButtonCommand = bottomBtnCommand,
                    isVisible = false
                });
                PageItemsSource.Add(new TutorialItemViewModel()
                {
                    description = StringService.GetLocalizedString("import_project03_description"),
                    backgroundImage = "tutorial_import03.png",
                    BottomButtonCommand = bottomBtnCommand,
                    isVisible = true
                });
            }
            else
            {
                // On non-iOS platforms, the second and last page shows the import_project03 text
                // with the tutorial_import02 image.
                PageItemsSource.Add(new TutorialItemViewModel()
                {
                    description = StringService.GetLocalizedString("import_project03_description"),
                    backgroundImage = "tutorial_import02.png",
                    BottomButtonCommand = bottomBtnCommand,
                    isVisible = true
                });
            }
        }

        /// <summary>
        /// Builds three pages. The first page's text is chosen per app type.
        /// </summary>
        private void InitForShareProject()
        {
            tutorialHeader = StringService.GetLocalizedString("share_project01_title");

            // An app type outside the three listed cases leaves the first page with an empty
            // description.
            var sharingDescriptionText = string.Empty;
            switch (GlobalValues.App)
            {
                case AppType.EvraVel:
                    sharingDescriptionText = StringService.GetLocalizedString("evravel_share_project01_description");
                    break;
                case AppType.SmartRock:
                    sharingDescriptionText = StringService.GetLocalizedString("smartrock_share_project01_description");
                    break;
                case AppType.SmartConcrete:
                    sharingDescriptionText = StringService.GetLocalizedString("smartconcrete_share_project01_description");
                    break;
            }
            
            PageItemsSource.Add(new TutorialItemViewModel()
            {
                description = sharingDescriptionText,
                backgroundImage = "tutorial_share01.png",
                BottomButtonCommand = bottomBtnCommand,
                isVisible = false
            });
            PageItemsSource.Add(new TutorialItemViewModel()
            {
                description = StringService.GetLocalizedString("share_project02_description"),
                backgroundImage = "tutorial_share02.png",
                BottomButtonCommand = bottomBtnCommand,
                isVisible = false
            });
            PageItemsSource.Add(new TutorialItemViewModel()
            {
                description = StringService.GetLocalizedString("share_project03_description"),
                backgroundImage = "tutorial_share03.png",
                BottomButtonCommand = bottomBtnCommand,
                isVisible = true
            });
        }

        /// <summary>
        /// Builds three report pages. Only the last sets isVisible to true.
        /// </summary>
        private void InitForSendReport()
        {
            tutorialHeader = StringService.GetLocalizedString("send_report01_title");

            PageItemsSource.Add(new TutorialItemViewModel()
            {
                description = StringService.GetLocalizedString("send_report01_description"),
                backgroundImage = "tutorial_report01.png",
                BottomButtonCommand = bottomBtnCommand,
                isVisible = false
            });
            PageItemsSource.Add(new TutorialItemViewModel()
            {
                description = StringService.GetLocalizedString("send_report02_description"),
                backgroundImage = "tutorial_report02.png",
                BottomButtonCommand = bottomBtnCommand,
                isVisible = false
            });
            PageItemsSource.Add(new TutorialItemViewModel()
            {
                description = StringService.GetLocalizedString("send_report03_description"),
                backgroundImage = "tutorial_report03.png",
                BottomButtonCommand = bottomBtnCommand,
                isVisible = true
            });
        }

        /// <summary>
        /// Handles the bottom button on every page. It replaces the whole stack with the "Main"
        /// page while the terms are not accepted, and otherwise goes back one step.
        /// </summary>
        private void GoToRootPage()
        {
            // Ignores a second press while AboutToLeave is set.
            if (AboutToLeave)
                return;

            AboutToLeave = true;

            // test if first launch
            if (AppProperties.Instance().IsTermAndConditionAccepted == false)
            {
                // Both branches go through the INavigationService obtained from ServiceLocator,
                // not through this page's own Navigation.
                var navigationService = ServiceLocator.GetService<INavigationService>();
                navigationService.PushAsyncAsRoot("Main");
            }
            else
            {
                ServiceLocator.GetService<INavigationService>().GoBack();
            }

            // The flag is cleared as soon as the navigation call returns, whichever branch ran.
            AboutToLeave = false;
        }




        private int _position;
        /// <summary>
        /// Bound to the swipe view's current page index. The setter notifies both "Position" and
        /// ShowIndicators, because the indicator state depends on it.
        /// </summary>
        public int Position
        {
            get { return _position; }
            set
            {
                _position = value;
                OnPropertyChanged("Position");
                OnPropertyChanged(nameof(ShowIndicators));
            }
        }

        /// <summary>
        /// True on every page except the last one. For example, with 4 pages Count - 2 is 2, so
        /// positions 0, 1 and 2 give true and position 3 gives false. With no pages, Count - 2 is
        /// -2, so position 0 gives false.
        /// </summary>
        public bool ShowIndicators
        {
            get
            {
                // PageItemsSource is given a value at declaration, but its setter is public, so a
                // null assignment here yields false.
                if (PageItemsSource != null)
                {
                    return (Position <= PageItemsSource.Count - 2);
                }
                else
                {
                    return false;
                }
            }
        }
    }
}
