using Core.Utility.Services;

namespace Core.Utility
{
    public class AppName
    {

        public static string GetAppName()
        {
            // Any AppType other than SmartConcrete and EvraVel, including members added later,
            // gets the smartrock name.
            switch (GlobalValues.App)
            {
                case AppType.SmartConcrete:
                    return StringService.GetLocalizedString("all_app_name_smartconcrete");
                case AppType.EvraVel:
                    return StringService.GetLocalizedString("all_app_name_evravel");
                default:
                    return StringService.GetLocalizedString("all_app_name_smartrock");
            }
        }


    }
}
