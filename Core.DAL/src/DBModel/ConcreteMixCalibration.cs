/*
 * Holds one calibration point for a concrete mix, made of an optional strength and maturity pair,
 * along with identity, deletion flag and timestamp fields.
 */
using System.ComponentModel;
using Realms;

namespace Core.DAL.DBModel
{
    public class ConcreteMixCalibration : IEntity, INotifyPropertyChanged
    {
        private double? strength;
        private double? maturity;
        public double? Strength { get => strength; set => strength = value; }

        public double? Maturity { get => maturity; set => maturity = value; }

        public ConcreteMix Mix { get; set; }
        /// <summary>
        /// Read from the linked mix rather than stored here, so reading it while Mix is null throws
        /// a NullReferenceException.
        /// </summary>
        public MethodType Method { get => Mix.MethodType; }

        public string UUID { get; set; }

        public string Name { get; set; }

        public bool IsDeleted { get; set; }

        public long CreatedAt { get; set; }

        public long EditedAt { get; set; }

        public long DeletedAt { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
