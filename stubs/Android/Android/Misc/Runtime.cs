// Stand-in for Mono.Android's Android.Runtime attributes and the resource id fix-up hook.
using System;

namespace Android.Runtime
{
    // Marks a parameter whose int values map to an Android enum; informational only.
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public static class ResourceIdManager
    {
        // On a device this copies the library resource ids into the app's Resource class. The
        // headless host has a single set of ids, so there is nothing to copy.
        public static void UpdateIdValues()
        {
        }
    }
}
