// Stand-in for the Realm package: change notifications on query results and lists, and the
// string helper used inside queries.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Realms
{
    /// <summary>Called once right after subscribing and again after every commit.</summary>
    public delegate void NotificationCallbackDelegate<in T>(IEnumerable<T> sender, ChangeSet changes, Exception error);

    /// <summary>Which items changed; not worked out here, so callbacks always get null.</summary>
    public class ChangeSet
    {
    }

    public static class CollectionExtensions
    {
        public static IDisposable SubscribeForNotifications<T>(this IQueryable<T> results, NotificationCallbackDelegate<T> callback)
        {
            return Subscribe(results, callback);
        }

        public static IDisposable SubscribeForNotifications<T>(this IList<T> list, NotificationCallbackDelegate<T> callback)
        {
            return Subscribe(list, callback);
        }

        private static IDisposable Subscribe<T>(IEnumerable<T> collection, NotificationCallbackDelegate<T> callback)
        {
            // Delivered on the subscriber's thread when it has a loop, as Realm does.
            var context = SynchronizationContext.Current;
            Action notify = () =>
            {
                if (context != null)
                    context.Post(_ => callback(collection, null, null), null);
                else
                    callback(collection, null, null);
            };
            RealmStore.Changed += notify;
            notify();
            return new Subscription(() => RealmStore.Changed -= notify);
        }

        private sealed class Subscription : IDisposable
        {
            private Action _unsubscribe;

            public Subscription(Action unsubscribe)
            {
                _unsubscribe = unsubscribe;
            }

            public void Dispose()
            {
                _unsubscribe?.Invoke();
                _unsubscribe = null;
            }
        }
    }

    public static class StringExtensions
    {
        public static bool Contains(this string str, string value, StringComparison comparisonType)
        {
            return str.IndexOf(value, comparisonType) >= 0;
        }
    }
}
