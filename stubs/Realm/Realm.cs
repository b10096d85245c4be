// Stand-in for the Realm package: the Realm handle, its write transactions and thread-safe
// references. The objects themselves live in a RealmStore shared by every Realm on the same path.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Realms
{
    public class Realm
    {
        // Realm hands out one instance per thread and path; the transaction state belongs to it.
        [ThreadStatic]
        private static Dictionary<string, Realm> _threadRealms;

        internal readonly RealmStore Store;
        private Transaction _transaction;

        public RealmConfigurationBase Config { get; }

        public bool IsInTransaction => _transaction != null;

        /// <summary>Instances are never closed here.</summary>
        public bool IsClosed => false;

        internal Realm(RealmConfigurationBase config, RealmStore store)
        {
            Config = config;
            Store = store;
        }

        /// <summary>Opens the store at the configuration's path, loading and migrating its file the first time.</summary>
        public static Realm GetInstance(RealmConfigurationBase config = null)
        {
            config = config ?? RealmConfiguration.DefaultConfiguration;
            _threadRealms = _threadRealms ?? new Dictionary<string, Realm>();
            if (!_threadRealms.TryGetValue(config.DatabasePath, out var realm))
            {
                realm = RealmStore.Open(config);
                _threadRealms[config.DatabasePath] = realm;
            }
            return realm;
        }

        public Transaction BeginWrite()
        {
            if (_transaction != null)
                throw new InvalidOperationException("The Realm is already in a write transaction.");
            Store.BeginWrite(this);
            _transaction = new Transaction(this);
            return _transaction;
        }

        internal void EndWrite(bool commit)
        {
            _transaction = null;
            if (commit)
                Store.Commit(this);
            else
                Store.Rollback(this);
            Store.EndWrite(this);
        }

        /// <summary>
        /// Makes obj managed: with update, an object already stored under the same primary key takes
        /// obj's values; without it that is an error. Linked objects are added along with it.
        /// </summary>
        public T Add<T>(T obj, bool update = false) where T : RealmObject
        {
            return (T)Store.Add(obj, update, this);
        }

        /// <summary>Deletes a managed object and drops every link and list entry pointing at it.</summary>
        public void Remove(RealmObject obj)
        {
            if (obj == null || !obj.IsManaged)
                throw new ArgumentException("Only a managed object can be removed.");
            Store.Remove(obj);
        }

        /// <summary>The stored objects of T, read afresh each time the query runs.</summary>
        public IQueryable<T> All<T>() where T : RealmObject
        {
            return RealmStore.Live(() => Store.Objects(typeof(T)).Cast<T>());
        }

        /// <summary>Dynamic view of the committed objects of a class, with fields by their stored names.</summary>
        public IQueryable<dynamic> All(string className)
        {
            return Store.DynamicObjects(className).AsQueryable();
        }

        /// <summary>The stored object of that class and primary key, or null.</summary>
        public RealmObject Find(string className, string primaryKey)
        {
            var type = ModelInfo.Resolve(className);
            return type == null ? null : Store.Find(type, primaryKey);
        }

        public T ResolveReference<T>(ThreadSafeReference.Object<T> reference) where T : RealmObject
        {
            var value = reference.Value;
            return value.IsManaged ? (T)Store.Find(value.GetType(), value.Key) : value;
        }
    }

    /// <summary>A write on a Realm: Commit saves it, Dispose without Commit undoes it.</summary>
    public class Transaction : IDisposable
    {
        private Realm _realm;

        internal Transaction(Realm realm)
        {
            _realm = realm;
        }

        public void Commit()
        {
            var realm = _realm;
            _realm = null;
            realm?.EndWrite(true);
        }

        public void Dispose()
        {
            var realm = _realm;
            _realm = null;
            realm?.EndWrite(false);
        }
    }

    /// <summary>Carries an object to another thread, where the Realm there looks it up again.</summary>
    public abstract class ThreadSafeReference
    {
        public static Object<T> Create<T>(T value) where T : RealmObject
        {
            return new Object<T>(value);
        }

        public sealed class Object<T> : ThreadSafeReference where T : RealmObject
        {
            internal T Value { get; }

            internal Object(T value)
            {
                Value = value;
            }
        }
    }
}
