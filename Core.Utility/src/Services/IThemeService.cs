using Xamarin.Forms;

namespace Core.Utility.Services
{
    /// <summary>
    /// Platform part of theming: applies the tint colour to native controls.
    /// </summary>
    public interface IThemeService
    {
        void ChangeTintColor(Color color);
    }
}
