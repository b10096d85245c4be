// Stand-in for Mono.Android's Android.Resource (framework resource ids) and Android.Manifest.
namespace Android
{
    public sealed class Resource
    {
        public sealed class Attribute
        {
            public const int SelectableItemBackground = 0x0101045c;
        }

        public sealed class Drawable
        {
            public const int ListSelectorBackground = 0x01080062;
        }
    }

    public sealed class Manifest
    {
        public sealed class Permission
        {
            public const string BluetoothScan = "android.permission.BLUETOOTH_SCAN";
            public const string BluetoothConnect = "android.permission.BLUETOOTH_CONNECT";
        }
    }
}
