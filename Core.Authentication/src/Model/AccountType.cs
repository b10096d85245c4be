using Xamarin.Forms;

namespace Core.Authentication.Model {
	/// <summary>
	/// Unknown is 0, so a default or unset value reads as Unknown.
	/// </summary>
	public enum AccountType{
		Unknown     = 0,
		Anonymous   = 1,
		Authed      = 2,
		Current     = 3,

		// Names the callers use for the same kinds. NOTSET is the unset value, SharedOffline the
		// anonymous (device-only) account, and the cloud names all mean a user signed in with a
		// password. WakeEnaction is a kind of its own that the signed-in menus leave out.
		NOTSET          = Unknown,
		SharedOffline   = Anonymous,
		Cloud           = Authed,
		CloudAccount    = Authed,
		SmartRockCloud  = Authed,
		SmartRock       = Authed,
		Smart           = Authed,
		Extended        = Authed,
		FullUser        = Authed,
		Normal          = Authed,
		FrontanaUser    = Authed,
		NewUser         = Authed,
		WakeEnaction    = 4
	}
}
