/*
 * Fills the shared Theme in Current with colors and turns them into app-wide styles. ApplyTheme is
 * the entry point. It calls UpdateTheme, which uses the built-in light palette when Current.Css is
 * null or empty and parses that CSS otherwise. On iOS it then passes the title color to the theme
 * service. Last, it replaces the implicit ContentPage and Label styles in
 * Application.Current.Resources. Set Current.Css before calling ApplyTheme.
 */
using System;
using Core.Utility.CSS;
using Core.Utility.Services;
using Xamarin.Forms;

namespace Core.Utility
{
	public static class ThemeManager
	{
		public static Theme Current;

		static void UpdateTheme()
		{
			// Null and empty CSS are handled the same way.
			if (string.IsNullOrEmpty(Current.Css))
			{
				ApplyLightTheme();
				return;
			}
			ApplyCssTheme();
		}

		public static void ApplyDarkTheme()
		{
			Current.NavToolBarTextColor = Color.White;
			Current.LannelorBackgroundColor = GTColor.getLannelorBaseColor();
			Current.TitleColor = Color.White;
			Current.SeparatorColor = Color.White;
			Current.PageBackgroundColor = Color.Black;
			Current.PageTitleColor = Color.White;
			Current.BackgroundColorPressed = GTColor.getButtonPressedColor();
			Current.BackgroundColorDisabled = GTColor.getButtonDisabledColor();
			Current.OptionalSettingsBackgroundColor = Color.Black;
			// The lookup and cast fail if the application resources have no Color under
			// "PrimaryColor".
			Current.LoginBackgroundColor = (Color)Application.Current.Resources["PrimaryColor"];
		}

		public static void ApplyLightTheme()
		{
			Current.LoginBackgroundColor = (Color)Application.Current.Resources["PrimaryColor"];
			Current.NavToolBarTextColor = GTColor.getToolBarTextColor();
			Current.PageTitleColor = Color.White;
			Current.TitleColor = Color.Black;
			Current.SeparatorColor = Color.Black;
			Current.PageBackgroundColor = Color.White;
			Current.LannelorBackgroundColor = GTColor.getLannelorBaseColor();
			Current.BackgroundColorPressed = GTColor.getButtonPressedColor();
			Current.BackgroundColorDisabled = GTColor.getButtonDisabledColor();
			Current.OptionalSettingsBackgroundColor = Color.FromHex("#F1F4F7");
			Current.SelectionModeColor = Color.FromHex("#495256");
		}

		/// <summary>
		/// Only these three values and whatever the CSS names are written; every other color keeps
		/// the value Current already held, because the light palette is not applied first.
		/// </summary>
		public static void ApplyCssTheme()
		{
			Current.PageBackgroundColor = Color.White;
			Current.TitleColor = Color.Black;
			Current.SelectionModeColor = Color.FromHex("#495256");
			var menu = new CSSParser(Current.Css);
			// Each entry pairs a selector (Key) with its list of property name/value pairs
			// (Value); for example ".theme-color { background-color: #123456 }" sets only
			// LannelorBackgroundColor.
			menu.ForEach(element => {
				var key = element.Key;
				var list = element.Value;
				// Selectors must match exactly, and other selectors are ignored. If a property
				// repeats within a block, the last one wins, since each match overwrites.
				switch (key)
				{
					case ".theme-color":
						list.ForEach(property => {
							if ("background-color".Equals(property.Key))
							{
								Current.LannelorBackgroundColor = Color.FromHex(property.Value);
							}
							else if ("color".Equals(property.Key))
							{
								Current.NavToolBarTextColor = Color.FromHex(property.Value);
							}
						});
						break;
					case ".theme-color:pressed":
						list.ForEach(property => {
							if ("background-color".Equals(property.Key))
							{
								Current.BackgroundColorPressed = Color.FromHex(property.Value);
							}
							else if ("color".Equals(property.Key))
							{
								Current.TextColorPressed = Color.FromHex(property.Value);
							}
						});
						break;
					case ".theme-color-disabled":
						list.ForEach(property => {
							if ("background-color".Equals(property.Key))
							{
								Current.BackgroundColorDisabled = Color.FromHex(property.Value);
							}
							else if ("color".Equals(property.Key))
							{
								Current.TextColorDisabled = Color.FromHex(property.Value);
							}
						});
						break;
					// This selector only reads background-color, so a color property here is
					// ignored.
					case ".login-background-color":
						list.ForEach(property =>
						{
							if ("background-color".Equals(property.Key))
							{
								Current.LoginBackgroundColor = Color.FromHex(property.Value);
							}
						});
						break;
				}
			});
		}

		public static void ApplyTheme()
		{
			UpdateTheme();

			if (Device.RuntimePlatform == Device.iOS)
			{
				// Both palettes set TitleColor to black, so the tint passed here is black either
				// way.
				ServiceLocator.GetService<IThemeService>().ChangeTintColor(Current.TitleColor);
			}

			// A style with no key is implicit. With ApplyToDerivedTypes, every ContentPage
			// subclass gets LannelorBackgroundColor as its background, not PageBackgroundColor.
			var generalPageStyle = new Style(typeof(ContentPage))
			{
				Setters = {
				new Setter {
					Property = ContentPage.BackgroundColorProperty,
					Value = Current.LannelorBackgroundColor
				}
			},
				ApplyToDerivedTypes = true
			};

			// ApplyToDerivedTypes is not set, so this style reaches plain Label instances only,
			// not subclasses.
			var generalLabelStyle = new Style(typeof(Label))
			{
				Setters = {
				new Setter {
					Property = Label.TextColorProperty,
					Value = Current.TitleColor
				},
			}
			};

			// Add(Style) stores an implicit style under its target type's full name, which
			// ToString gives here. Removing the old entry first lets ApplyTheme run again without
			// a duplicate-key error.
			if (Application.Current.Resources.ContainsKey(generalPageStyle.TargetType.ToString()))
			{
				Application.Current.Resources.Remove(generalPageStyle.TargetType.ToString());
			}

			if (Application.Current.Resources.ContainsKey(generalLabelStyle.TargetType.ToString()))
			{
				Application.Current.Resources.Remove(generalLabelStyle.TargetType.ToString());
			}

			Application.Current.Resources.Add(generalPageStyle);
			Application.Current.Resources.Add(generalLabelStyle);
		}

		public static Color GenerateColorBasedOnBackground(Color color)
		{
			// Channels are 0 to 1. Pure red gives 0.2126, which is above 0.179, so the result is
			// black text; pure blue gives 0.0722, so the result is white.
			double brightness = (color.R * 0.2126) + (color.G * 0.7152) + (color.B * 0.0722);
			return (brightness > 0.179) ? Color.Black : Color.White;
		}
	}
}
