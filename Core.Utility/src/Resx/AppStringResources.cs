namespace Core.Utility.Resx
{
    /// <summary>
    /// Access to the app's string table (AppStringResources.resx, embedded in this assembly).
    /// </summary>
    public static class AppStringResources
    {
        private static System.Resources.ResourceManager _resourceManager;

        public static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (_resourceManager == null)
                {
                    _resourceManager = new System.Resources.ResourceManager("Core.Utility.Resx.AppStringResources", typeof(AppStringResources).Assembly);
                }
                return _resourceManager;
            }
        }
    }
}
