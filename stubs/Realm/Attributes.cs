// Stand-in for the Realm package: the attributes the models carry, the weaver's helper contract,
// the default schema list, and the namespaces that are only imported.
using System;
using System.Collections.Generic;

namespace Realms
{
    /// <summary>Marks the property whose value keys the object in the store.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PrimaryKeyAttribute : Attribute
    {
    }

    /// <summary>Stores the property under another name.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Class)]
    public class MapToAttribute : Attribute
    {
        public string Mapping { get; }

        public MapToAttribute(string mapping)
        {
            Mapping = mapping;
        }
    }

    /// <summary>Keeps the property out of the store.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class IgnoredAttribute : Attribute
    {
    }

    /// <summary>
    /// The property lists the objects of its element type whose property <see cref="Property"/>
    /// (a link or a list) points at this object.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class BacklinkAttribute : Attribute
    {
        public string Property { get; }

        public BacklinkAttribute(string property)
        {
            Property = property;
        }
    }

    /// <summary>Linker hint; nothing reads it.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;

        public bool Conditional;

        public PreserveAttribute()
        {
        }

        public PreserveAttribute(bool allMembers, bool conditional)
        {
            AllMembers = allMembers;
            Conditional = conditional;
        }
    }

    /// <summary>
    /// Marks a model whose properties read and write the store through the protected accessors
    /// of <see cref="RealmObject"/>; the helper copies an unmanaged object's fields in when it is added.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class WovenAttribute : Attribute
    {
        public Type HelperType { get; }

        public WovenAttribute(Type helperType)
        {
            HelperType = helperType;
        }
    }

    /// <summary>Marks a stored property of a woven model.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class WovenPropertyAttribute : Attribute
    {
    }
}

namespace Realms.Weaving
{
    /// <summary>What a woven model supplies to the store.</summary>
    public interface IRealmObjectHelper
    {
        RealmObject CreateInstance();

        void CopyToRealm(RealmObject instance, bool update, bool skipDefaults);

        bool TryGetPrimaryKeyValue(RealmObject instance, out object value);
    }
}

namespace Realms.Schema
{
    /// <summary>The model classes known by name, so a stored file can be read back.</summary>
    public static class RealmSchema
    {
        internal static readonly List<Type> DefaultTypes = new List<Type>();

        public static void AddDefaultTypes(IEnumerable<Type> types)
        {
            lock (DefaultTypes)
            {
                DefaultTypes.AddRange(types);
            }
        }
    }
}

namespace Realms.Sync
{
    // Only imported by the code; synchronised Realms are not used.
    internal static class SyncNotUsed
    {
    }
}

namespace Realms.Sync.Exceptions
{
    // Only imported by the code.
    internal static class SyncExceptionsNotUsed
    {
    }
}
