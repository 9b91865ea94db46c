// Stand-in for Mono.Android's Android.Manifest.Permission: the names of the platform's permissions.
namespace Android
{
    public sealed partial class Manifest
    {
        public sealed partial class Permission
        {
            /// <summary>
            /// Holds seven permission names with the strings Android uses, while Android's
            /// Manifest.Permission has many more.
            /// </summary>
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string Camera = "android.permission.CAMERA";
            public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string RecordAudio = "android.permission.RECORD_AUDIO";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}
