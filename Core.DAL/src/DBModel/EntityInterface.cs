/*
 * Defines the contracts for stored records. IEntity carries the shared identity, deletion flag,
 * timestamps and change notification. IEntityWithImage and IEntityWithFlag add image and status
 * flags, IConcreteMix builds on the first two with nullable numeric parameters, and MethodType
 * lists three named methods.
 */
using System.ComponentModel;

namespace Core.DAL.DBModel
{
    public interface IEntity : INotifyPropertyChanged
    {
        string UUID { get; set; }
        string Name { get; set; }
        bool IsDeleted { get; set; }
        long CreatedAt { get; set; }
        long EditedAt { get; set; }
        long DeletedAt { get; set; }
    }

    public interface IEntityWithImage
    {
        string ImageLink { get; set; }
        LocalImage Image { get; set; }
    }
    public interface IEntityWithFlag
    {
        bool IsArchived { get; set; }
        bool IsDemo { get; set; }
        bool IsReadOnly { get; set; }
    }

    public enum MethodType
    {
        None,
        TTF,
        EA,
    }

    public interface IConcreteMix : IEntity, INotifyPropertyChanged, IEntityWithImage
    {
        string Method { get; set; }
        double? A { get; set; }
        double? B { get; set; }
        double? Datum { get; set; }
        double? T { get; set; }
        double? Q { get; set; }
    }
}
