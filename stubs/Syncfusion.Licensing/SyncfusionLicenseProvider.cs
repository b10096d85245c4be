// Stand-in for the Syncfusion.Licensing package. The stand-in controls need no licence, so
// registering one records nothing and checks nothing.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public static void RegisterLicense(string licenseKey)
        {
        }
    }
}
