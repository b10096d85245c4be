/*
 * A comparable list row wrapping one IEntity, so rows can be sorted against each other.
 */
using System;
using Core.DAL.DBModel;


namespace SharedCode.UI.Models
{
    public interface IDisplayedListDBItem<T> : IComparable<IDisplayedListDBItem<T>> where T : IEntity
    {
        T DBEntity { get; set; }
    }


}
