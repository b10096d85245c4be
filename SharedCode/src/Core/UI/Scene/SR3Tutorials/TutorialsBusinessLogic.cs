/*
 * Interactor contract for the tutorials. It holds one presenter and three routers: the new-sensor
 * router, the tag-sensor router and the SR3 marketing router. Its actions are OK, saving the
 * don't-show-me-again setting, and loading tutorials.
 */
using Core.DAL.DBModel;
using SharedCode.UI.Models;
using Core.Utility;
using SharedCode.UI.Scene.SR3Tutorials.Routers;
using SharedCode.UI.Scene.SR3Tutorials;

namespace Core.UI.Scene.SR3Tutorials
{
    public interface TutorialsBusinessLogic : IDetailInteractor
    {
        TutorialsDisplayLogic Presenter { get; set; }

        NewSensorTutorialsRoutingLogic NewSensorTutorialRouter { get; set; }

        TagSensorTutorialRoutingLogic TagSensorTutorialRouter { get; set; }

        SR3MarketingRoutingLogic SR3MarketingRouter { get; set; }

        void OK();

        void SaveDontShowMeAgainProperty();

        void LoadTutorials();
    }
}
