/*
 * Lists four tutorial page kinds, and the new-sensor tutorial router, whose only addition to
 * IRouter is moving to the next page.
 */
using SharedCode.UI.Models;
using SharedCode.UI.Scene.SR3Tutorials.Routers;
namespace Core.UI.Scene.SR3Tutorials
{
    public enum TutorialPages 
    {
        NewSensorPageTutorial
        , TagSR3PageTutorial
        , TagSR2PageTutorial
        , SR3MarketingPage
    }

    public interface NewSensorTutorialsRoutingLogic : IRouter
    {
        void RouteToNextPage();
    }
}
