using Xamarin.Forms;

namespace Core.Authentication.Model {
	/// <summary>
	/// Unknown is 0, so a default or unset value reads as Unknown.
	/// </summary>
	public enum AccountType{
		Unknown     = 0,
		Anonymous   = 1,
		Authed      = 2,
		Current     = 3
	}
}
