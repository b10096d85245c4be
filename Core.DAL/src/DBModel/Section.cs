/*
 * Section is a record stored in Realm and serialized to JSON: a named group of sensors that
 * belongs to a project through a backlink. The stored properties map to Realm and JSON names. The
 * ignored properties derive values from them, such as the newest sensor update, date conversions
 * and a localized "last updated" text. In mockup mode the project comes from a settable field
 * instead of the backlink. Equality compares content only, not the key or the timestamps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.IO;

using Core.Utility.Services;
using Core.Utility;
using Core.Utility.Properties;
using Core.Utility.Extentions;

using Realms;
using Newtonsoft.Json;
using System.ComponentModel;
using Xamarin.Forms;
using Core.DAL.JsonModel;

namespace Core.DAL.DBModel
{
	public class Section : RealmObject, IEntity, INotifyPropertyChanged, IEntityWithImage
	{
		#region DB stored properties

		[PrimaryKey]
		[MapTo("uuid")]
		[JsonProperty("uuid")]
		public string UUID { get; set; } = Guid.NewGuid().ToString();

		[MapTo("name")]
		[JsonProperty("name")]
		public string Name { get; set; }

		[MapTo("isDeleted")]
		[JsonProperty("is_deleted")]
		public bool IsDeleted { get; set; } = false;
		[MapTo("isDraft")]
		public bool IsDraft { get; set; } = false;

		[MapTo("editedAt")]
		[JsonProperty("edited_at_timestamp")]
		public long EditedAt { get; set; } = 0;
		[MapTo("createdAt")]
		[JsonProperty("created_at_timestamp")]
		public long CreatedAt { get; set; } = 0;
		[MapTo("deletedAt")]
		[JsonProperty("deleted_at_timestamp")]
		public long DeletedAt { get; set; } = 0;

		[MapTo("dataUpdatedAt")]
		[JsonProperty("data_updated_at_timestamp")]
		public long DataUpdatedAt { get; set; } = 0;

		[MapTo("comment")]
		[JsonProperty("comment")]
		public string Comment { get; set; }
		[MapTo("imageLink")]
		[JsonProperty("image_link")]
		public string ImageLink { get; set; }

		[MapTo("sensors")]
		[JsonProperty("sensors")]
		public IList<Sensor> Sensors { get; }

		// 注意：LinkingObjects默认情况下是忽略的，需要开启Preserve - https://github.com/realm/realm-dotnet/blob/master/Realm/Realm/RealmObject.cs
		[MapTo("project")]
		[Backlink(nameof(Project.Sections))]
		[JsonIgnore]
		public IQueryable<Project> Owners { get; }

        [MapTo("isRead")]
        [JsonIgnore]
        public bool IsRead { get; set; } = true;

        [MapTo("section_threshold")]
        [JsonProperty("threshold_uuid")]
        public string Section_Threshold { get; set; }

        [MapTo("section_mix")]
        [JsonProperty("mix_uuid")]
        public string Section_Mix { get; set; }

        [MapTo("floorplan_image")]
        [JsonProperty("floorplan_image")]
        public string FloorPlanImage { get; set; }

        public ImageSource GetFloorPlanImageSource() {
            return FloorPlanImage.ToImageSource();
        }

        private Project _mockProject = null;
        [Ignored]
        [JsonIgnore]
		public Project Project
        {
            get {
                if (GlobalValues.IsMockup)
                    return _mockProject;
                
                // Outside mockup mode, the first project from the backlink is taken; this is null
                // when no project holds the section.
                return Owners.FirstOrDefault();
            }
            set {
                // Outside mockup mode, assignments are ignored, because ownership comes only from
                // the project's Sections list.
                if (GlobalValues.IsMockup)
                    _mockProject = value;
            }
        }

		#endregion

		#region DB ignored properties

		[Ignored]
		[JsonIgnore]
		public long LastUpdatedSensor {
			get {
				// A null or empty list gives 0.
				if (Sensors == null || Sensors.Count() == 0) return 0;

				// Deleted sensors are skipped. For example, sensors at 100 (deleted), 50 and 80
				// give 80; if every sensor is deleted, the result is 0.
				var latestSensor = Sensors.Where(sensor => !sensor.IsDeleted).OrderByDescending(sensor => sensor.DataUpdatedAt).FirstOrDefault();
				return latestSensor == null ? 0 : latestSensor.DataUpdatedAt;
			}
		}

		[Ignored]
		[JsonProperty("sync_status")]
		public SyncStatusType SyncStatus { get; set; }

		[JsonIgnore]
		public LocalImage Image { get; set; }
		public async Task<Stream> GetImageStream()
		{
			// A null or empty ImageLink returns a null stream, even when a local Image is set.
			if (ImageLink != null && ImageLink != string.Empty)
			{
                // A local image is used first, so no remote fetch happens for it.
                if(Image != null) {
                    return Image.ImageBytes.ToImageStream();
                }
                // Otherwise the image is loaded from a URI built from ImageLink, going through the
                // image cache.
                return await CacheImageManager.GetAndCacheImage(PropertyGenerator.GetAzureImageURI(ImageLink));
			}

			return null;
		}

		[Ignored]
		[JsonIgnore]
		public DateTime DataUpdatedDateTime { get { return DateTimeTool.RevertDateTimeFromSecond(DataUpdatedAt); } }

		[Ignored]
		[JsonIgnore]
		public DateTime EditedDateTime { get { return DateTimeTool.RevertDateTimeFromSecond(EditedAt); } }

		#endregion

		#region Equality Members

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(this, obj)) return true;
			if (obj == null) return false;
			// The exact-type check makes an instance of a subclass unequal to a Section.
			if (GetType() != obj.GetType()) return false;

			Section section = (Section)obj;
			// UUID, flags and timestamps are not compared, so two sections with different keys but
			// the same content are equal.
			return VersusTool<string, string>.Equals(Name, section.Name)
				&& VersusTool<string, string>.Equals(Comment, section.Comment)
				&& VersusTool<string, string>.Equals(ImageLink, section.ImageLink)
				&& (Image == null ? section.Image == null : Image.Equals(section.Image));
		}

		#endregion

		public Section Copy()
		{
            Section result = new Section ();

            VersusTool<Section, Section>.CopyPrimitiveFields(this, result);

            // 以下字段需要特殊处理。
            result.Image = Image;

            return result;
		}

        [Ignored]
        [JsonIgnore]
        public string LastUpdateString => StringService.GetLocalizedString("all_lastupdated") + DateTimeTool.GetTimeDifferenceString(DataUpdatedAt);
    }
}
