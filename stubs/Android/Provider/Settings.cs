// Stand-in for android.provider.Settings and MediaStore: the settings screens' actions, the
// system settings the app reads (device_name, set by the host through Phone.DeviceName) and the
// media capture actions and extras.
namespace Android.Provider
{
    public sealed class Settings
    {
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
        public const string ActionRequestIgnoreBatteryOptimizations = "android.settings.REQUEST_IGNORE_BATTERY_OPTIMIZATIONS";
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";

        public sealed class System
        {
            /// <summary>A system setting by name, or null when the device has none.</summary>
            public static string GetString(Android.Content.ContentResolver resolver, string name)
            {
                switch (name)
                {
                    case "device_name":
                        return Android.Host.Phone.DeviceName;
                    default:
                        return null;
                }
            }
        }
    }

    public sealed class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ActionVideoCapture = "android.media.action.VIDEO_CAPTURE";
        public const string ExtraOutput = "output";
        public const string ExtraVideoQuality = "android.intent.extra.videoQuality";
    }
}
