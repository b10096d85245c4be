// Stand-in for the Realm package: the base of every model. A woven model keeps its managed values
// in a row reached through the protected accessors; a plain model keeps them in its own properties.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Realms
{
    public class RealmObject : INotifyPropertyChanged
    {
        private Realm _realm;

        // Fields, not properties: the app copies models property by property, private ones included.

        /// <summary>Store key: the primary key as text, or a generated one for a class without.</summary>
        internal string Key;

        /// <summary>Managed values of a woven object by stored name; instances of one stored object share it.</summary>
        internal ConcurrentDictionary<string, object> Row;

        public event PropertyChangedEventHandler PropertyChanged;

        [IgnoreDataMember]
        public bool IsManaged => _realm != null;

        [IgnoreDataMember]
        public Realm Realm => _realm;

        protected RealmObject()
        {
            ModelInfo.Of(GetType()).Prepare(this);
        }

        internal void Manage(Realm realm, string key)
        {
            _realm = realm;
            Key = key;
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(propertyName);
        }

        #region Accessors of woven properties (by stored name)

        private T Read<T>(string name)
        {
            if (!Row.TryGetValue(name, out var value) || value == null)
                return default(T);
            return value is T typed ? typed : (T)Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
        }

        private void Write(string name, object value)
        {
            Row[name] = value;
            OnPropertyChanged(ModelInfo.Of(GetType()).PropertyName(name));
        }

        protected string GetStringValue(string name) => Read<string>(name);

        protected void SetStringValue(string name, string value) => Write(name, value);

        /// <summary>For the primary key: a new value must not be taken by another object.</summary>
        protected void SetStringValueUnique(string name, string value)
        {
            if (Read<string>(name) == value)
                return;
            _realm.Store.Rekey(this, value);
            Write(name, value);
        }

        protected bool GetBooleanValue(string name) => Read<bool>(name);

        protected void SetBooleanValue(string name, bool value) => Write(name, value);

        protected T GetRealmIntegerValue<T>(string name) where T : struct => Read<T>(name);

        protected void SetRealmIntegerValue<T>(string name, T value) where T : struct => Write(name, value);

        protected T? GetNullableRealmIntegerValue<T>(string name) where T : struct => Read<T?>(name);

        protected void SetNullableRealmIntegerValue<T>(string name, T? value) where T : struct => Write(name, value);

        protected float GetSingleValue(string name) => Read<float>(name);

        protected void SetSingleValue(string name, float value) => Write(name, value);

        protected double? GetNullableDoubleValue(string name) => Read<double?>(name);

        protected void SetNullableDoubleValue(string name, double? value) => Write(name, value);

        protected T GetObjectValue<T>(string name) where T : RealmObject => Read<T>(name);

        /// <summary>An unmanaged object is added to the Realm before it is linked.</summary>
        protected void SetObjectValue<T>(string name, T value) where T : RealmObject
        {
            if (value != null && !_realm.Store.IsStored(value))
                _realm.Add(value, true);
            Write(name, value);
        }

        protected IList<T> GetListValue<T>(string name)
        {
            return (IList<T>)Row.GetOrAdd(name, _ => new RealmList<T>(this));
        }

        /// <summary>name is the stored name of this model's [Backlink] property.</summary>
        protected IQueryable<T> GetBacklinks<T>(string name) where T : RealmObject
        {
            var property = ModelInfo.Of(GetType()).BacklinkProperty(name);
            var attribute = (BacklinkAttribute)Attribute.GetCustomAttribute(property, typeof(BacklinkAttribute));
            return RealmStore.Backlinks<T>(this, attribute.Property);
        }

        #endregion
    }
}
