/*
 * Navigation contract for the about screen: back navigation from IRouter plus four forward routes.
 */
namespace Core.UI.Scene.About
{
    public interface AboutPageRoutingLogic : SharedCode.UI.Models.IRouter
    {
		void RouteToSplashScreen ();

        void RouteToTermAndConditions ();

        void RouteToMigration ();

        void RouteToPrivacyPolicy();

    }
}
