/*
 * Holds one theme's colors, its CSS text and light/dark flags; ThemeManager keeps the live copy in
 * its static field, fills it in and reads it back when it builds the app-wide styles.
 */
using Xamarin.Forms;
namespace Core.Utility
{
	/// <summary>
	/// As a struct it is copied on assignment, so a Theme read out of ThemeManager.Current does not
	/// see later changes, while writes made through that static field change it in place.
	/// </summary>
	public struct Theme
	{
		public string Css { get; set; }

		public Color TextColor { get; set; }

		public Color BackgroundColor { get; set; }

		public Color LoginBackgroundColor { get; set; }

		public bool IsLight { get; set; }

		public bool IsDark { get; set; }

		public Color NavToolBarTextColor { get; set; }

		public Color PageTitleColor { get; set; }

		public Color TitleColor { get; set; }

		public Color SubTitleColor { get; set; }

		public Color LannelorBackgroundColor { get; set; }

		public Color PageBackgroundColor { get; set; }

		public Color TextColorDisabled { get; set; }

		public Color BackgroundColorDisabled { get; set; }

		public Color TextColorPressed { get; set; }

		public Color BackgroundColorPressed { get; set; }

		public Color SeparatorColor { get; set; }

		public Color OptionalSettingsBackgroundColor { get; set; }

		public Color SelectionModeColor { get; set; }
	}
}
