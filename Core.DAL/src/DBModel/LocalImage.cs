/*
 * Stores image bytes in Realm and finds the sections and sensors that reference it through
 * backlinks on their Image properties. The IEntity members, Image and IsDemo are marked Ignored,
 * so ImageBytes and the two backlinks carry the persisted data. The owner properties switch
 * between those backlinks and private fields depending on GlobalValues.IsMockup.
 */
using System.Linq;
using Core.Utility;
using Realms;

namespace Core.DAL.DBModel
{
    [Preserve(AllMembers = true)]
    public class LocalImage : RealmObject, IEntity
    {
        [Ignored]
        public string UUID { get; set; }

        [Ignored]
        public string Name { get; set; }

        [Ignored]
        public bool IsDeleted { get; set; }

        [Ignored]
        public long CreatedAt { get; set; }

        [Ignored]
        public long EditedAt { get; set; }

        [Ignored]
        public long DeletedAt { get; set; }

        [Ignored]
        public string ImageLink { get; set; }

        [Preserve]
        public byte[] ImageBytes { get; set; }

        /// <summary>
        /// Realm fills this from every Section whose Image points at this object, so it has no
        /// setter.
        /// </summary>
        [Preserve]
        [Backlink(nameof(Section.Image))]
        public IQueryable<Section> SectionOwners { get; }

        private Section _mockSection;

        [Ignored]
        public Section OwnerSection
        {
            // Outside mockup mode this returns the first backlinked section, or null if none, and
            // assignments are silently ignored; only in mockup mode is the private field read and
            // written.
            get => GlobalValues.IsMockup ? _mockSection : SectionOwners.FirstOrDefault();
            set
            {
                if (GlobalValues.IsMockup)
                {
                    _mockSection = value;
                }
            }
        }

        [Preserve]
        [Backlink(nameof(Sensor.Image))]
        public IQueryable<Sensor> SensorOwners { get; }

        private Sensor _mockSensor;

        [Ignored]
        public Sensor OwnerSensor
        {
            // Same rule as OwnerSection: the first backlinked sensor normally, the private field
            // only in mockup mode.
            get => GlobalValues.IsMockup ? _mockSensor : SensorOwners.FirstOrDefault();
            set
            {
                if (GlobalValues.IsMockup)
                {
                    _mockSensor = value;
                }
            }
        }

        [Ignored]
        public LocalImage Image { get; set; }

        [Ignored]
        public bool IsDemo { get; set; }
    }
}
