/*
 * Holds the app's hex color constants and static getters that turn them into Xamarin.Forms Color
 * values. Some getters share one constant: changing GIATECGREEN changes both the base color and
 * the title text color.
 */
using Xamarin.Forms;

namespace Core.Utility
{
    public class GTColor
	{
		public const string GIATECGREEN = "#1F5631";
		public const string DARKGREEN = "#112D18";
		public const string GREY = "#B2B2B2";
        public const string LIGHTGREEN = "#8FAA98";
        public const string CREAM = "#F7F0E4";

		public static Color getLannelorBaseColor()
		{
			return Color.FromHex(GIATECGREEN);
		}

		public static Color getTitleTextColor()
		{
			return Color.FromHex(GIATECGREEN);
		}

		public static Color getSubTitleTextColor()
		{
			return Color.FromHex(GREY);
		}


		public static Color getButtonPressedColor()
		{
			return Color.FromHex(DARKGREEN);
		}

		public static Color getButtonDisabledColor()
		{
            return Color.FromHex(LIGHTGREEN);
		}

		public static Color getToolBarTextColor()
		{
			return Color.White;
		}

		public static Color getButtonTextColor()
		{
			return Color.White;
		}

		public static Color getIconColor()
		{
			return Color.Gray;
		}

		public static Color getTutorialBackgroundColor()
		{
			return Color.FromHex(CREAM);
		}


		/// <summary>
		/// Passes the string straight to Color.FromHex, so it takes the same hex form as the
		/// constants above, such as "#1F5631".
		/// </summary>
		public static Color getColorFromString(string color)
		{
			return Color.FromHex(color);
		}
	}
}
