using System;
using System.Collections.Generic;

namespace Core.Utility
{
    /// <summary>
    /// Process-wide registry of platform services, keyed by the interface type they are
    /// registered under. Registering again under the same type replaces the earlier instance.
    /// GetService returns null (default) when nothing is registered, which callers rely on to
    /// skip optional services.
    /// </summary>
    public static class ServiceLocator
    {
        private static readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();
        private static readonly object _lockObj = new object();

        public static void RegisterService<T>(T service)
        {
            lock (_lockObj)
            {
                _services[typeof(T)] = service;
            }
        }

        public static T GetService<T>()
        {
            lock (_lockObj)
            {
                if (_services.TryGetValue(typeof(T), out var service))
                {
                    return (T)service;
                }
                return default(T);
            }
        }
    }
}
