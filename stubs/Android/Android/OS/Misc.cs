// Stand-in for Mono.Android's smaller Android.OS types: IBinder, ParcelUuid and Environment
// (external storage is the folder "external" in the data folder).
namespace Android.OS
{
    public interface IBinder
    {
    }

    public class Binder : Java.Lang.Object, IBinder
    {
    }

    public sealed class ParcelUuid : Java.Lang.Object
    {
        public ParcelUuid(Java.Util.UUID uuid)
        {
            Uuid = uuid;
        }

        public Java.Util.UUID Uuid { get; }

        public static ParcelUuid FromString(string uuid) => new ParcelUuid(Java.Util.UUID.FromString(uuid));

        public override string ToString() => Uuid.ToString();

        public override bool Equals(object obj) => obj is ParcelUuid other && Equals(other.Uuid, Uuid);

        public override int GetHashCode() => Uuid.GetHashCode();
    }

    public class Environment : Java.Lang.Object
    {
        public static Java.IO.File ExternalStorageDirectory
            => new Java.IO.File(Android.Runtime.DataFolder.Sub("external"));
    }
}
