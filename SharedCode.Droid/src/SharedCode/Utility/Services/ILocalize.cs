using System.Globalization;

namespace SharedCode.Utility.Services
{
    /// <summary>
    /// The device's language as a .NET culture; the platform registers its implementation with
    /// DependencyService.
    /// </summary>
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();
    }
}
