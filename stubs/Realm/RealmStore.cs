// Stand-in for the Realm package: the object store behind every Realm on one path. It holds one
// instance per stored object, saves them all as JSON on each commit (a file per path: objects per
// class keyed by primary key, links written as {"$ref": class, "$key": key}) and reads the file
// back when the path is first opened in a process.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Realms
{
    internal sealed class RealmStore
    {
        private static readonly Dictionary<string, RealmStore> Stores = new Dictionary<string, RealmStore>();

        /// <summary>Raised after every commit, on the committing thread.</summary>
        internal static event Action Changed;

        private readonly string _path;
        private readonly object _sync = new object();
        private readonly Dictionary<Type, List<RealmObject>> _tables = new Dictionary<Type, List<RealmObject>>();
        private readonly Dictionary<(Type, string), RealmObject> _index = new Dictionary<(Type, string), RealmObject>();
        private ulong _schemaVersion;
        private JObject _committed;

        // The Realm whose write is open and the thread that opened it. As in Realm, one write runs
        // at a time per file: a write of another thread waits for it to end, so it neither reads
        // nor commits the open write's changes. Its own thread goes on, whichever Realm it uses.
        private Realm _writer;
        private Thread _writerThread;

        private RealmStore(string path, ulong schemaVersion)
        {
            _path = path;
            _schemaVersion = schemaVersion;
        }

        /// <summary>
        /// Returns a new Realm on the path's store. The first open in the process reads the file and,
        /// when its schema version is lower than the configuration's, runs the migration in a write.
        /// </summary>
        internal static Realm Open(RealmConfigurationBase config)
        {
            lock (Stores)
            {
                var path = config.DatabasePath;
                if (Stores.TryGetValue(path, out var store))
                    return new Realm(config, store);

                store = new RealmStore(path, config.SchemaVersion);
                var realm = new Realm(config, store);
                var configuration = config as RealmConfiguration;
                if (File.Exists(path))
                {
                    var length = (ulong)new FileInfo(path).Length;
                    configuration?.ShouldCompactOnLaunch?.Invoke(length, length);
                    var stored = JObject.Parse(File.ReadAllText(path));
                    store._committed = stored;
                    store.Load(stored, realm);
                    var oldVersion = (ulong?)stored["schemaVersion"] ?? 0;
                    if (oldVersion < config.SchemaVersion)
                    {
                        var write = realm.BeginWrite();
                        var oldRealm = new Realm(config, new RealmStore(null, oldVersion) { _committed = stored });
                        configuration?.MigrationCallback?.Invoke(new Migration(oldRealm, realm), oldVersion);
                        write.Commit();
                    }
                }
                else
                {
                    store.Save();
                }
                Stores[path] = store;
                return realm;
            }
        }

        #region Objects

        internal bool IsStored(RealmObject obj)
        {
            lock (_sync)
            {
                return obj.IsManaged && _index.ContainsKey((obj.GetType(), obj.Key));
            }
        }

        internal RealmObject Find(Type type, string key)
        {
            lock (_sync)
            {
                return _index.TryGetValue((type, key), out var obj) ? obj : null;
            }
        }

        internal RealmObject[] Objects(Type type)
        {
            lock (_sync)
            {
                return _tables.TryGetValue(type, out var table) ? table.ToArray() : new RealmObject[0];
            }
        }

        internal void BeginWrite(Realm realm)
        {
            lock (_sync)
            {
                if (_writerThread == Thread.CurrentThread)
                    return;
                while (_writer != null)
                    Monitor.Wait(_sync);
                _writer = realm;
                _writerThread = Thread.CurrentThread;
            }
        }

        internal void EndWrite(Realm realm)
        {
            lock (_sync)
            {
                if (_writer != realm)
                    return;
                _writer = null;
                _writerThread = null;
                Monitor.PulseAll(_sync);
            }
        }

        private List<RealmObject> AllObjects()
        {
            lock (_sync)
            {
                return _tables.Values.SelectMany(table => table).ToList();
            }
        }

        internal RealmObject Add(RealmObject obj, bool update, Realm realm)
        {
            lock (_sync)
            {
                if (IsStored(obj))
                    return obj;

                var info = ModelInfo.Of(obj.GetType());
                var primaryKey = info.PrimaryKey?.Property.GetValue(obj);
                var key = info.PrimaryKey != null ? Convert.ToString(primaryKey, CultureInfo.InvariantCulture) : obj.Key ?? Guid.NewGuid().ToString("N");
                _index.TryGetValue((info.Type, key), out var existing);
                if (existing != null && !update)
                    throw new InvalidOperationException($"An object of class {info.Name} with primary key '{key}' is already stored.");

                if (info.Helper != null)
                {
                    // A woven object shares the stored object's row, so every instance sees the same values.
                    obj.Row = existing?.Row ?? new ConcurrentDictionary<string, object>();
                    obj.Manage(realm, key);
                    if (existing == null)
                    {
                        if (info.PrimaryKey != null)
                            obj.Row[info.PrimaryKey.Name] = primaryKey;
                        Insert(info.Type, key, obj);
                    }
                    info.Helper.CopyToRealm(obj, update, existing == null);
                }
                else
                {
                    // A plain object holds its own values, so it becomes the stored instance; an
                    // older instance of the same key is given the new values and its links are moved.
                    obj.Manage(realm, key);
                    info.ManageLists(obj);
                    if (existing == null)
                    {
                        Insert(info.Type, key, obj);
                    }
                    else
                    {
                        info.CopyValues(obj, existing);
                        var table = _tables[info.Type];
                        table[table.IndexOf(existing)] = obj;
                        _index[(info.Type, key)] = obj;
                        foreach (var other in AllObjects())
                            ModelInfo.Of(other.GetType()).MapLinks(other, linked => ReferenceEquals(linked, existing) ? obj : linked);
                    }
                }

                // Linked objects that are not stored yet are added along with it.
                info.MapLinks(obj, linked => IsStored(linked) ? linked : Add(linked, update, realm));
                return obj;
            }
        }

        private void Insert(Type type, string key, RealmObject obj)
        {
            if (!_tables.TryGetValue(type, out var table))
                _tables[type] = table = new List<RealmObject>();
            table.Add(obj);
            _index[(type, key)] = obj;
        }

        internal void Remove(RealmObject obj)
        {
            lock (_sync)
            {
                var type = obj.GetType();
                if (!_index.TryGetValue((type, obj.Key), out var stored))
                    return;
                _index.Remove((type, obj.Key));
                _tables[type].Remove(stored);
                foreach (var other in AllObjects())
                    ModelInfo.Of(other.GetType()).MapLinks(other, linked => Same(linked, stored) ? null : linked);
            }
        }

        /// <summary>A woven object's primary key is given a new value.</summary>
        internal void Rekey(RealmObject obj, string newKey)
        {
            lock (_sync)
            {
                var type = obj.GetType();
                if (_index.ContainsKey((type, newKey)))
                    throw new InvalidOperationException($"An object of class {type.Name} with primary key '{newKey}' is already stored.");
                if (_index.TryGetValue((type, obj.Key), out var stored))
                {
                    _index.Remove((type, obj.Key));
                    _index[(type, newKey)] = stored;
                    stored.Key = newKey;
                }
                obj.Key = newKey;
            }
        }

        internal static bool Same(object candidate, RealmObject target)
        {
            return ReferenceEquals(candidate, target)
                || candidate is RealmObject obj && obj.Key != null && obj.Key == target.Key && obj.GetType() == target.GetType();
        }

        #endregion

        #region Queries

        /// <summary>A query that reads the source again each time it runs.</summary>
        internal static IQueryable<T> Live<T>(Func<IEnumerable<T>> source)
        {
            return new Query<T>(Iterate(source).AsQueryable());
        }

        /// <summary>
        /// Runs a query in memory as Realm runs it in the database: a string property's Equals
        /// compares as string.Equals does, so a null value matches nothing instead of throwing.
        /// </summary>
        private sealed class Query<T> : ExpressionVisitor, IOrderedQueryable<T>, IQueryProvider
        {
            private readonly IQueryable<T> _inner;

            public Query(IQueryable<T> inner)
            {
                _inner = inner;
            }

            public Type ElementType => typeof(T);
            public Expression Expression => _inner.Expression;
            public IQueryProvider Provider => this;
            public IEnumerator<T> GetEnumerator() => _inner.GetEnumerator();
            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

            public IQueryable CreateQuery(Expression expression) => _inner.Provider.CreateQuery(Visit(expression));
            public IQueryable<TElement> CreateQuery<TElement>(Expression expression) => new Query<TElement>(_inner.Provider.CreateQuery<TElement>(Visit(expression)));
            public object Execute(Expression expression) => _inner.Provider.Execute(Visit(expression));
            public TResult Execute<TResult>(Expression expression) => _inner.Provider.Execute<TResult>(Visit(expression));

            protected override Expression VisitMethodCall(MethodCallExpression node)
            {
                var types = node.Method.GetParameters().Select(parameter => parameter.ParameterType).Prepend(typeof(string)).ToArray();
                var equals = node.Object?.Type == typeof(string) && node.Method.Name == nameof(string.Equals) ? typeof(string).GetMethod(nameof(string.Equals), types) : null;
                return equals == null ? base.VisitMethodCall(node) : Expression.Call(equals, node.Arguments.Prepend(node.Object).Select(Visit));
            }
        }

        private static IEnumerable<T> Iterate<T>(Func<IEnumerable<T>> source)
        {
            foreach (var item in source())
                yield return item;
        }

        /// <summary>The stored T objects whose property (a link or a list) points at target.</summary>
        internal static IQueryable<T> Backlinks<T>(RealmObject target, string property) where T : RealmObject
        {
            var field = ModelInfo.Of(typeof(T)).Field(property);
            return Live(() => target.IsManaged
                ? target.Realm.Store.Objects(typeof(T)).Cast<T>().Where(obj => field.Refers(obj, target))
                : Enumerable.Empty<T>());
        }

        internal List<object> DynamicObjects(string className)
        {
            var table = _committed?["objects"]?[className] as JObject;
            return table?.Properties().Select(row => (object)new DynamicRow((JObject)row.Value, _committed)).ToList() ?? new List<object>();
        }

        #endregion

        #region Commit, rollback and the file

        internal void Commit(Realm realm)
        {
            lock (_sync)
            {
                // Objects linked from plain objects during the write are stored now.
                foreach (var obj in AllObjects())
                    ModelInfo.Of(obj.GetType()).MapLinks(obj, linked => IsStored(linked) ? linked : Add(linked, true, realm));
                Save();
            }
            Changed?.Invoke();
        }

        /// <summary>Puts the values of the last commit back into the instances.</summary>
        internal void Rollback(Realm realm)
        {
            lock (_sync)
            {
                Load(_committed, realm);
            }
        }

        private void Save()
        {
            var objects = new JObject();
            foreach (var table in _tables)
            {
                var rows = new JObject();
                foreach (var obj in table.Value)
                    rows[obj.Key] = ModelInfo.Of(table.Key).ToJson(obj);
                objects[ModelInfo.Of(table.Key).Name] = rows;
            }
            _committed = new JObject { ["schemaVersion"] = _schemaVersion, ["objects"] = objects };
            if (_path == null)
                return;

            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            var temporary = _path + ".tmp";
            File.WriteAllText(temporary, _committed.ToString(Formatting.None));
            File.Move(temporary, _path, true);
        }

        /// <summary>
        /// Makes the stored objects match content: existing instances are reused by key, missing
        /// ones created, and those not in content dropped.
        /// </summary>
        private void Load(JObject content, Realm realm)
        {
            var loaded = new List<(RealmObject Obj, ModelInfo Info, JObject Row)>();
            var objects = (JObject)content?["objects"] ?? new JObject();
            foreach (var table in objects.Properties())
            {
                var type = ModelInfo.Resolve(table.Name);
                if (type == null)
                    continue;
                var info = ModelInfo.Of(type);
                foreach (var row in ((JObject)table.Value).Properties())
                {
                    if (!_index.TryGetValue((type, row.Name), out var obj))
                    {
                        obj = info.Helper?.CreateInstance() ?? (RealmObject)Activator.CreateInstance(type, true);
                        if (info.Helper != null)
                            obj.Row = new ConcurrentDictionary<string, object>();
                        obj.Manage(realm, row.Name);
                        info.ManageLists(obj);
                        Insert(type, row.Name, obj);
                    }
                    loaded.Add((obj, info, (JObject)row.Value));
                }
            }

            // Values are set once every object exists, so links find their targets.
            foreach (var (obj, info, row) in loaded)
                info.FromJson(obj, row, this);

            var kept = new HashSet<RealmObject>(loaded.Select(item => item.Obj));
            foreach (var table in _tables)
            {
                foreach (var dropped in table.Value.Where(obj => !kept.Contains(obj)).ToList())
                {
                    table.Value.Remove(dropped);
                    _index.Remove((table.Key, dropped.Key));
                }
            }
        }

        #endregion
    }

    internal interface IStoreList
    {
    }

    /// <summary>A managed list: an object put in it is added to the owner's Realm if it is not stored yet.</summary>
    internal sealed class RealmList<T> : Collection<T>, IStoreList
    {
        private readonly RealmObject _owner;

        public RealmList(RealmObject owner) : this(owner, new object[0])
        {
        }

        public RealmList(RealmObject owner, IEnumerable items) : base(items.Cast<T>().ToList())
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, T item) => base.InsertItem(index, Stored(item));

        protected override void SetItem(int index, T item) => base.SetItem(index, Stored(item));

        private T Stored(T item)
        {
            if (item is RealmObject obj && _owner.IsManaged && !_owner.Realm.Store.IsStored(obj))
                _owner.Realm.Add(obj, true);
            return item;
        }
    }

    /// <summary>An object of the migration's old Realm, read by stored field name.</summary>
    internal sealed class DynamicRow : DynamicObject
    {
        private readonly JObject _row;
        private readonly JObject _content;

        public DynamicRow(JObject row, JObject content)
        {
            _row = row;
            _content = content;
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = Value(_row[binder.Name]);
            return true;
        }

        private object Value(JToken token)
        {
            switch (token)
            {
                case null:
                    return null;
                case JObject link when link["$ref"] != null:
                    var row = _content["objects"]?[(string)link["$ref"]]?[(string)link["$key"]] as JObject;
                    return row == null ? null : new DynamicRow(row, _content);
                case JArray items:
                    return items.Select(Value).ToList();
                default:
                    return ((JValue)token).Value;
            }
        }
    }
}
