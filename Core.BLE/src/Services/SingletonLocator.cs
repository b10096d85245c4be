using System;
using System.Collections.Generic;

namespace Core.BLE.Services
{
    /// <summary>
    /// One shared object per type, kept for the life of the process. Registering again under the
    /// same type replaces the earlier object; GetSingleton returns null (default) while nothing is
    /// registered, which callers use to create and register one on first use.
    /// </summary>
    public static class SingletonLocator
    {
        private static readonly Dictionary<Type, object> _singletons = new Dictionary<Type, object>();
        private static readonly object _lockObj = new object();

        public static void RegisterObjectAsSingleton<T>(object singleton)
        {
            lock (_lockObj)
            {
                _singletons[typeof(T)] = singleton;
            }
        }

        public static T GetSingleton<T>()
        {
            lock (_lockObj)
            {
                if (_singletons.TryGetValue(typeof(T), out var singleton) && singleton is T typed)
                {
                    return typed;
                }
                return default(T);
            }
        }
    }
}
