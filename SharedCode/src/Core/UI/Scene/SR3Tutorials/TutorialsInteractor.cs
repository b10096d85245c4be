/*
 * Builds the pages of the one tutorial chosen by PageKey, hands them to the presenter and decides
 * where OK leads. Which of the three routers is set tells the interactor which flow opened it: OK
 * tries the new-sensor router, then the marketing one, then goes back through the tag router.
 * PageKey must be set before LoadTutorials, because every page is stamped with it and the
 * don't-show-again choice is saved under it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Core.DAL.DBModel;
using Core.Utility;
using Core.Utility.Properties;
using SharedCode.UI.Scene.ScanQRCode;
using SharedCode.UI.Scene.SR3Tutorials.Routers;
using Xamarin.Forms;

namespace Core.UI.Scene.SR3Tutorials
{
    /// <summary>
    /// Interactor of the swipe tutorials around sensors: how to add an SR3 sensor (page key 0),
    /// how to tag an SR3 or SR2 sensor (1 and 2) and the SR3 offer (3). OK goes on with the flow
    /// that opened the tutorial.
    /// </summary>
    public class TutorialsInteractor : TutorialsBusinessLogic, TutorialsDataStore
    {
        #region VIP
        public TutorialsDisplayLogic Presenter { get; set; }
        public NewSensorTutorialsRoutingLogic NewSensorTutorialRouter { get; set; }
        public TagSensorTutorialRoutingLogic TagSensorTutorialRouter { get; set; }
        public SR3MarketingRoutingLogic SR3MarketingRouter { get; set; }
        #endregion

        #region DataStore
        public SensorType SensorType { get; set; } = SensorType.SR3;
        public TutorialsFormFields TutorialsFields { get; set; }
        public Section Section { get; set; }

        /// <summary>
        /// Which tutorial: a TutorialPages value.
        /// </summary>
        public int PageKey { get; set; }
        public bool IsComingFromSensor { get; set; }
        #endregion

        /// <summary>
        /// Filled into several texts, and the step-one text of the add-sensor tutorial takes it
        /// twice.
        /// </summary>
        private static string AppName => StringService.GetLocalizedString("all_app_name_smartrock");

        /// <summary>
        /// Builds the pages of the tutorial and shows them; only the add-sensor tutorial can be
        /// switched off.
        /// </summary>
        public void LoadTutorials()
        {
            var pages = new ObservableCollection<TutorialsFormFields>();
            // Any key other than the add-sensor and two tag values, the marketing one included,
            // shows the single marketing page.
            switch ((TutorialPages)PageKey)
            {
                case TutorialPages.NewSensorPageTutorial:
                    pages.Add(Page(StringService.GetLocalizedString("tutorial_tag_a_sensor"),
                        string.Format(StringService.GetLocalizedString("new_sensor_activation_sr3_step_1"), AppName, AppName), "tutorial_sr3_step1.png"));
                    pages.Add(Page(StringService.GetLocalizedString("tutorial_tag_a_sensor"),
                        string.Format(StringService.GetLocalizedString("new_sensor_activation_sr3_step_3"), AppName), "tutorial_sr3_step2.png"));
                    break;
                case TutorialPages.TagSR3PageTutorial:
                    pages.Add(Page(Title, string.Format(StringService.GetLocalizedString("tag_sensor_install_sr_step_1"), AppName), "tutorial_tag_step1.png"));
                    pages.Add(Page(Title, string.Format(StringService.GetLocalizedString("tag_sensor_install_sr3_step_3"), AppName), "tutorial_tag_step2.png"));
                    pages.Add(Page(Title, StringService.GetLocalizedString("tag_sensor_install_sr3_step_4"), "tutorial_tag_step3.png"));
                    break;
                case TutorialPages.TagSR2PageTutorial:
                    pages.Add(Page(Title, string.Format(StringService.GetLocalizedString("tag_sensor_install_sr_step_1"), AppName), "tutorial_tag_step1.png"));
                    pages.Add(Page(Title, string.Format(StringService.GetLocalizedString("tag_sensor_install_sr_step_2"), AppName), "tutorial_tag_step2.png"));
                    pages.Add(Page(Title, StringService.GetLocalizedString("tag_sensor_install_sr3_step_4"), "tutorial_tag_step3.png"));
                    break;
                default:
                    var marketing = Page(StringService.GetLocalizedString("sr3_marketing_title"),
                        StringService.GetLocalizedString("sr3_marketing_message"), "sr3_marketing.png");
                    // Only the marketing page gets a link text and a command that opens the
                    // marketing page.
                    marketing.Description_Link = StringService.GetLocalizedString("sr3_marketing_link");
                    marketing.OpenMarketingLink = new Command(() => SR3MarketingRouter?.RouteToMarketingPage());
                    pages.Add(marketing);
                    break;
            }

            // Every branch adds pages, so this is always the first page of the tutorial.
            TutorialsFields = pages.Count > 0 ? pages[0] : null;
            // Without a presenter, only TutorialsFields is set.
            if (Presenter == null)
            {
                return;
            }
            // The don't-show-again choice is offered only on the add-sensor tutorial.
            Presenter.IsDontShowAgainVisible = (TutorialPages)PageKey == TutorialPages.NewSensorPageTutorial;
            if (TutorialsFields != null)
            {
                Presenter.TutorialsFields = TutorialsFields;
            }
            Presenter.DisplayTutorialsInForm(pages);
        }

        /// <summary>
        /// The heading of both tag tutorials, with the app name filled in.
        /// </summary>
        private string Title => string.Format(StringService.GetLocalizedString("tag_sensor_tutorial_title"), AppName);

        private TutorialsFormFields Page(string title, string message, string image)
        {
            // Each page carries the tutorial's key, so a page alone tells which tutorial it
            // belongs to.
            return new TutorialsFormFields
            {
                PageKey = PageKey,
                Description_Title = title,
                Description_Message = message,
                Image = ImageSource.FromFile(image)
            };
        }

        /// <summary>
        /// Remembers that this tutorial is not to be shown again.
        /// </summary>
        public void SaveDontShowMeAgainProperty()
        {
            // Copies the stored list, treating null as empty, and assigns a new list instead of
            // changing the stored one in place. A key already present is neither added twice nor
            // saved again.
            var keys = new List<int>(AppProperties.Instance().SR3TutorialPreferences ?? new List<int>());
            if (!keys.Contains(PageKey))
            {
                keys.Add(PageKey);
                AppProperties.Instance().SR3TutorialPreferences = keys;
            }
        }

        /// <summary>
        /// After the last page: adding a sensor goes on to the QR scan, the tag tutorial returns,
        /// and the offer goes on to the QR scan of the section.
        /// </summary>
        public void OK()
        {
            // The router that is set shows which flow opened the tutorial, and when none is set OK
            // does nothing.
            if (NewSensorTutorialRouter != null)
            {
                NewSensorTutorialRouter.RouteToNextPage();
            }
            else if (SR3MarketingRouter != null)
            {
                // The QR scan starts for the section this tutorial was opened for, with no booster
                // detected.
                SR3MarketingRouter.RouteToNextPage(new ScanQRCodeInteractor
                {
                    section = Section,
                    IsBoosterDetected = false
                });
            }
            else
            {
                TagSensorTutorialRouter?.RouteBack();
            }
        }

        #region IDetailInteractor
        public void UpdateTitle()
        {
            // Falls back to the generic how-to title before any page is loaded.
            Presenter?.DisplayTitle(TutorialsFields?.Description_Title ?? StringService.GetLocalizedString("tutorial_howto"));
        }

        public void UpdateSubtitle()
        {
            // Shows the section name, or an empty string when there is no section.
            Presenter?.DisplaySubtitle(Section?.Name ?? string.Empty);
        }

        /// <summary>
        /// These tutorial pages have nothing to update here, so the interface members stay empty.
        /// </summary>
        public void UpdateBottomButton()
        {
        }

        public void WatchFormUpdate()
        {
        }

        public void UnWatchFormUpdate()
        {
        }

        public void ChangeOptionalSettingsVisible()
        {
        }
        #endregion
    }
}
