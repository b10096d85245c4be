using System.Globalization;
using System.Resources;

namespace Core.Utility.Resx
{
    /// <summary>
    /// Access to the app's string table (AppStringResources.resx, embedded in this assembly).
    /// </summary>
    public static class AppStringResources
    {
        private static ResourceManager _resourceManager;

        public static ResourceManager ResourceManager
        {
            get
            {
                if (_resourceManager == null)
                {
                    _resourceManager = new ResourceManager("Core.Utility.Resx.AppStringResources", typeof(AppStringResources).Assembly);
                }
                return _resourceManager;
            }
        }

        public static CultureInfo Culture { get; set; }
    }
}
