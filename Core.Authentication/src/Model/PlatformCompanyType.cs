/*
 * Platform company kinds, numbered 0 to 2 starting from Producer.
 */
namespace Core.Authentication.Model
{
    public enum PlatformCompanyType
    {
        Producer = 0,
        Construction = 1,
        SmartConcrete = 2
    }
}
