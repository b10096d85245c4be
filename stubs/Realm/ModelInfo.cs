// Stand-in for the Realm package: what the store reads off a model class (its stored properties,
// primary key and backlinks) and how those values move between an object and its JSON row.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using Realms.Schema;
using Realms.Weaving;

namespace Realms
{
    /// <summary>What the store knows of a model class: its stored fields, key and backlinks.</summary>
    internal sealed class ModelInfo
    {
        private static readonly ConcurrentDictionary<Type, ModelInfo> Infos = new ConcurrentDictionary<Type, ModelInfo>();
        private static readonly ConcurrentDictionary<string, Type> Names = new ConcurrentDictionary<string, Type>();

        public Type Type { get; }
        public string Name { get; }

        /// <summary>Set for woven models only.</summary>
        public IRealmObjectHelper Helper { get; }
        public StoredField PrimaryKey { get; }
        public List<StoredField> Fields { get; } = new List<StoredField>();
        private readonly List<PropertyInfo> _backlinks = new List<PropertyInfo>();

        public static ModelInfo Of(Type type) => Infos.GetOrAdd(type, t => new ModelInfo(t));

        private ModelInfo(Type type)
        {
            Type = type;
            // In this stub the class is stored under its plain type name and a [MapTo] on the
            // class is not read, while Realm stores such a class under the mapped name.
            Name = type.Name;
            var woven = type.GetCustomAttribute<WovenAttribute>();
            if (woven != null)
                Helper = (IRealmObjectHelper)Activator.CreateInstance(woven.HelperType, true);

            // Woven models store their [WovenProperty] properties; plain ones their auto-properties.
            foreach (var property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (property.DeclaringType == typeof(RealmObject) || property.IsDefined(typeof(IgnoredAttribute)))
                    continue;
                if (property.IsDefined(typeof(BacklinkAttribute)))
                {
                    _backlinks.Add(property);
                    continue;
                }
                var backing = property.DeclaringType.GetField($"<{property.Name}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic);
                if (Helper != null ? property.IsDefined(typeof(WovenPropertyAttribute)) : backing != null)
                    Fields.Add(new StoredField(property, Helper == null ? backing : null));
            }
            PrimaryKey = Fields.FirstOrDefault(field => field.Property.IsDefined(typeof(PrimaryKeyAttribute)));
        }

        /// <summary>The model class stored under a class name.</summary>
        public static Type Resolve(string name)
        {
            return Names.GetOrAdd(name, _ =>
            {
                lock (RealmSchema.DefaultTypes)
                {
                    var known = RealmSchema.DefaultTypes.Concat(Infos.Keys).FirstOrDefault(type => type.Name == name);
                    if (known != null)
                        return known;
                }
                return AppDomain.CurrentDomain.GetAssemblies().SelectMany(LoadableTypes)
                    .FirstOrDefault(type => type.Name == name && type.IsSubclassOf(typeof(RealmObject)) && !type.IsAbstract);
            });
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(type => type != null);
            }
        }

        public StoredField Field(string propertyName) => Fields.First(field => field.Property.Name == propertyName);

        public string PropertyName(string storedName) => Fields.FirstOrDefault(field => field.Name == storedName)?.Property.Name ?? storedName;

        public PropertyInfo BacklinkProperty(string storedName) => _backlinks.First(property => StoredField.StoredName(property) == storedName);

        /// <summary>
        /// On a new plain object: get-only lists get an empty list, and backlink properties a query
        /// that answers from the store once the object is managed.
        /// </summary>
        public void Prepare(RealmObject obj)
        {
            if (Helper != null)
                return;
            foreach (var field in Fields.Where(field => field.ItemType != null && field.Backing.GetValue(obj) == null))
                field.Backing.SetValue(obj, Activator.CreateInstance(typeof(List<>).MakeGenericType(field.ItemType)));
            foreach (var property in _backlinks)
            {
                var backing = property.DeclaringType.GetField($"<{property.Name}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic);
                var attribute = property.GetCustomAttribute<BacklinkAttribute>();
                var query = typeof(RealmStore).GetMethod(nameof(RealmStore.Backlinks), BindingFlags.Static | BindingFlags.NonPublic)
                    .MakeGenericMethod(property.PropertyType.GetGenericArguments()[0])
                    .Invoke(null, new object[] { obj, attribute.Property });
                backing?.SetValue(obj, query);
            }
        }

        /// <summary>A plain object's lists become store lists, which add the objects put in them.</summary>
        public void ManageLists(RealmObject obj)
        {
            if (Helper != null)
                return;
            foreach (var field in Fields.Where(field => field.ItemType != null))
            {
                var items = (IList)field.Backing.GetValue(obj);
                if (!(items is IStoreList))
                    field.Backing.SetValue(obj, field.NewList(obj, items ?? new object[0]));
            }
        }

        public void CopyValues(RealmObject from, RealmObject to)
        {
            foreach (var field in Fields)
            {
                if (field.ItemType == null)
                {
                    field.Set(to, field.Get(from));
                    continue;
                }
                var items = ((IList)field.Get(from)).Cast<object>().ToList();
                var list = field.List(to);
                list.Clear();
                items.ForEach(item => list.Add(item));
            }
        }

        /// <summary>Passes every linked object to map and puts back what it returns (null unlinks).</summary>
        public void MapLinks(RealmObject obj, Func<RealmObject, RealmObject> map)
        {
            foreach (var field in Fields)
            {
                if (field.IsLink)
                {
                    if (field.Get(obj) is RealmObject linked)
                    {
                        var mapped = map(linked);
                        if (!ReferenceEquals(mapped, linked))
                            field.Set(obj, mapped);
                    }
                }
                else if (field.ItemType != null && field.ItemType.IsSubclassOf(typeof(RealmObject)) && field.Get(obj) is IList list)
                {
                    for (var i = list.Count - 1; i >= 0; i--)
                    {
                        var linked = (RealmObject)list[i];
                        var mapped = map(linked);
                        if (mapped == null)
                            list.RemoveAt(i);
                        else if (!ReferenceEquals(mapped, linked))
                            list[i] = mapped;
                    }
                }
            }
        }

        /// <summary>
        /// In this stub an object is saved as a JSON row keyed by each field's stored name, where
        /// Realm keeps objects in its own database file.
        /// </summary>
        public JObject ToJson(RealmObject obj)
        {
            var row = new JObject();
            foreach (var field in Fields)
            {
                var value = field.Get(obj);
                row[field.Name] = field.ItemType == null
                    ? ValueToJson(value)
                    : new JArray(((IEnumerable)value ?? new object[0]).Cast<object>().Select(ValueToJson));
            }
            return row;
        }

        private static JToken ValueToJson(object value)
        {
            if (value == null)
                return JValue.CreateNull();
            if (value is RealmObject linked)
                return new JObject { ["$ref"] = Of(linked.GetType()).Name, ["$key"] = linked.Key };
            return JToken.FromObject(value);
        }

        public void FromJson(RealmObject obj, JObject row, RealmStore store)
        {
            foreach (var field in Fields)
            {
                if (!row.TryGetValue(field.Name, out var token))
                    continue;
                if (field.ItemType == null)
                {
                    field.Set(obj, ValueFromJson(token, field.Property.PropertyType, store));
                    continue;
                }
                var list = field.List(obj);
                list.Clear();
                foreach (var item in token as JArray ?? new JArray())
                    list.Add(ValueFromJson(item, field.ItemType, store));
            }
        }

        private static object ValueFromJson(JToken token, Type type, RealmStore store)
        {
            if (token.Type == JTokenType.Null)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (token is JObject link && link["$ref"] != null)
                return store.Find(Resolve((string)link["$ref"]), (string)link["$key"]);
            return token.ToObject(type);
        }
    }

    /// <summary>A stored property: its value sits in the backing field (plain model) or in the row (woven).</summary>
    internal sealed class StoredField
    {
        public PropertyInfo Property { get; }
        public FieldInfo Backing { get; }
        public string Name { get; }

        /// <summary>Element type when the property is an IList&lt;T&gt;.</summary>
        public Type ItemType { get; }
        public bool IsLink { get; }

        public StoredField(PropertyInfo property, FieldInfo backing)
        {
            Property = property;
            Backing = backing;
            Name = StoredName(property);
            var type = property.PropertyType;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IList<>))
                ItemType = type.GetGenericArguments()[0];
            IsLink = type.IsSubclassOf(typeof(RealmObject));
        }

        public static string StoredName(PropertyInfo property) => property.GetCustomAttribute<MapToAttribute>()?.Mapping ?? property.Name;

        public object Get(RealmObject obj) => Backing != null ? Backing.GetValue(obj) : obj.Row.TryGetValue(Name, out var value) ? value : null;

        public void Set(RealmObject obj, object value)
        {
            if (Backing != null)
                Backing.SetValue(obj, value);
            else
                obj.Row[Name] = value;
        }

        /// <summary>The object's list, created in a woven row on first use.</summary>
        public IList List(RealmObject obj)
        {
            if (Backing != null)
                return (IList)Backing.GetValue(obj);
            return (IList)obj.Row.GetOrAdd(Name, _ => NewList(obj, new object[0]));
        }

        public IList NewList(RealmObject owner, IEnumerable items) => (IList)Activator.CreateInstance(typeof(RealmList<>).MakeGenericType(ItemType), owner, items);

        public bool Refers(RealmObject obj, RealmObject target)
        {
            var value = Get(obj);
            return ItemType != null ? value is IList list && list.Cast<object>().Any(item => RealmStore.Same(item, target)) : RealmStore.Same(value, target);
        }
    }
}
