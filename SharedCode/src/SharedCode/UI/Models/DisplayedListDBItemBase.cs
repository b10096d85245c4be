using System;
using System.ComponentModel;
using Core.DAL.DBModel;
using Core.Utility.Custom;

namespace SharedCode.UI.Models
{

    /// <summary>
    /// Base for list rows that wrap one entity. Rows compare by the entity's CreatedAt.
    /// </summary>
    public abstract class DisplayedListDBItemBase<T> : ObservableObject, IDisplayedListDBItem<T>, IComparable<IDisplayedListDBItem<T>>
        where T : IEntity
    {
        T _DBEntity;
        public virtual T DBEntity
        {
            get
            {
                return _DBEntity;
            }
            set
            {
                // The row follows its entity: the old entity's changes are no longer watched, and
                // the displayed values are derived again from the new one.
                if (_DBEntity is INotifyPropertyChanged oldEntity)
                {
                    oldEntity.PropertyChanged -= DBEntity_PropertyChanged;
                }
                _DBEntity = value;
                if (_DBEntity is INotifyPropertyChanged newEntity)
                {
                    newEntity.PropertyChanged += DBEntity_PropertyChanged;
                }
                if (_DBEntity != null)
                {
                    SetDisplayedValues();
                }
            }
        }

        /// <summary>
        /// Whenever the CRUD operation of a DBEntity is synced this method will be called
        /// this method will set all Displayed related values from the sycned child object
        /// </summary>
        public abstract void SetDisplayedValues();

        /// <summary>
        /// Any property change on the entity re-derives every displayed value.
        /// </summary>
        void DBEntity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SetDisplayedValues();
        }

        #region comparison stuff - orderby
        /// <summary>
        /// Ascending by CreatedAt: an earlier item gives -1, an equal one 0, a later one 1. If none
        /// of the three comparisons holds, the items count as equal.
        /// </summary>
        public static int Comparison(IDisplayedListDBItem<T> t1, IDisplayedListDBItem<T> t2)
        {
            if (t1.DBEntity.CreatedAt < t2.DBEntity.CreatedAt)
            {
                return -1;
            }
            else if (t1.DBEntity.CreatedAt == t2.DBEntity.CreatedAt)
            {
                return 0;
            }
            else if (t1.DBEntity.CreatedAt > t2.DBEntity.CreatedAt)
            {
                return 1;
            }

            return 0;
        }
        #endregion

        public virtual int CompareTo(IDisplayedListDBItem<T> other)
        {
            return DisplayedListDBItemBase<T>.Comparison(this, other);
        }
    }
}
