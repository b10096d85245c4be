/*
 * Interactor contract for the about screen. It holds a presenter and a router and exposes setup, a
 * maintenance dialog, legal and privacy info, migration, restarting with a named environment,
 * transfer reset and a throw action.
 */
using SharedCore.UI.Scene.About;

namespace Core.UI.Scene.About
{
	public interface AboutPageBusinessLogic
	{
        AboutPageDisplayLogic Presenter { get; set; }
		AboutPageRoutingLogic Router { get; set; }

        void Setup ();
         void ShowMaintenanceDialog();
        void DisplayLegalInfo ();
        void Migrate ();
        void RestartAppWithEnvironment(string environment);
        void ResetTransfer ();
        void ThrowException ();
        void DisplayPrivacyPolicy ();
    }
}
