// The device's own settings and state that the host sets and reads: Android version, model,
// screen, language, lock screen, location switches, storage, and the installed app's resources.
using System.IO;
using Android.Content;
using Android.Content.Res;
using Android.Util;

namespace Android.Host
{
    public static partial class Phone
    {
        /// <summary>The Android API level (Build.VERSION.SdkInt); default 34.</summary>
        public static int SdkInt { get; private set; } = 34;

        /// <summary>The Android version name (Build.VERSION.Release).</summary>
        public static string Release { get; private set; } = "14";

        public static string Model { get; set; } = "Pixel 7";

        public static string Manufacturer { get; set; } = "Google";

        /// <summary>The name the person gave the device (Settings "device_name"), or null when it has none.</summary>
        public static string DeviceName { get; set; }

        /// <summary>True when a PIN, pattern or password locks the device (KeyguardManager.IsDeviceSecure).</summary>
        public static bool DeviceSecure { get; set; }

        /// <summary>The app is exempt from battery optimisation (PowerManager).</summary>
        public static bool IgnoringBatteryOptimizations { get; set; }

        public static bool GpsEnabled { get; private set; } = true;

        public static bool NetworkLocationEnabled { get; private set; } = true;

        /// <summary>The device's shared storage (/storage/emulated/0), kept in the data folder.</summary>
        public static string ExternalStorageDirectory => Path.Combine(DataDirectory, "storage");

        public static DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics { WidthPixels = 1080, HeightPixels = 1920, Density = 2.625f };

        public static Configuration Configuration { get; } = new Configuration();

        /// <summary>How the person holds the device; the screen follows unless the activity fixes its orientation.</summary>
        public static Orientation DeviceOrientation { get; private set; } = Orientation.Portrait;

        internal static Android.Content.PM.PackageManager PackageManager { get; private set; }
        internal static Resources Resources { get; private set; }
        internal static AssetManager Assets { get; private set; }
        internal static ContentResolver ContentResolver { get; private set; }

        /// <summary>Sets the Android version; the release name follows the API level unless given.</summary>
        public static void SetSdk(int sdkInt, string release = null)
        {
            SdkInt = sdkInt;
            Release = release ?? ReleaseOf(sdkInt);
            Report("device", $"Android {Release} (API {sdkInt})");
        }

        private static string ReleaseOf(int sdkInt)
        {
            switch (sdkInt)
            {
                case 19: return "4.4.4";
                case 21: return "5.0";
                case 22: return "5.1";
                case 23: return "6.0";
                case 24: return "7.0";
                case 25: return "7.1";
                case 26: return "8.0.0";
                case 27: return "8.1.0";
                case 28: return "9";
                case 29: return "10";
                case 30: return "11";
                case 31: return "12";
                case 32: return "12L";
                case 33: return "13";
                case 34: return "14";
                case 35: return "15";
                default: return sdkInt.ToString();
            }
        }

        /// <summary>The device's language, as a tag such as "da-DK" (Java.Util.Locale.Default).</summary>
        public static void SetLocale(string languageTag)
        {
            var parts = languageTag.Replace('_', '-').Split('-');
            Java.Util.Locale.Default = new Java.Util.Locale(parts[0], parts.Length > 1 ? parts[1] : "");
            Report("device", $"language {Java.Util.Locale.Default.ToLanguageTag()}");
        }

        private static void UpdateConfigurationSize()
        {
            Configuration.ScreenWidthDp = (int)(DisplayMetrics.WidthPixels / DisplayMetrics.Density);
            Configuration.ScreenHeightDp = (int)(DisplayMetrics.HeightPixels / DisplayMetrics.Density);
            Configuration.DensityDpi = DisplayMetrics.DensityDpi;
        }

        /// <summary>The person switches GPS in quick settings; Android broadcasts PROVIDERS_CHANGED.</summary>
        public static void SetGps(bool enabled)
        {
            if (GpsEnabled == enabled)
                return;
            GpsEnabled = enabled;
            Report("location", $"gps {(enabled ? "on" : "off")}");
            RunOnMain(() => SendBroadcast(new Intent(Android.Locations.LocationManager.ProvidersChangedAction)));
        }

        internal static Java.IO.File Folder(string path)
        {
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        /// <summary>A new phone: the device's settings back to their defaults.</summary>
        private static void ResetDevice()
        {
            SdkInt = 34;
            Release = "14";
            Model = "Pixel 7";
            Manufacturer = "Google";
            DeviceName = null;
            DeviceSecure = false;
            IgnoringBatteryOptimizations = false;
            GpsEnabled = true;
            NetworkLocationEnabled = true;
            Java.Util.Locale.Default = new Java.Util.Locale("en", "US");
            DeviceOrientation = Orientation.Portrait;
            Configuration.Orientation = Orientation.Portrait;
            DisplayMetrics.WidthPixels = 1080;
            DisplayMetrics.HeightPixels = 1920;
            DisplayMetrics.Density = 2.625f;
            UpdateConfigurationSize();
            PackageManager = new Android.Content.PM.PackageManager();
            Resources = new Resources();
            Assets = new AssetManager();
            ContentResolver = new ContentResolver();
            var downloads = new Android.App.DownloadManager();
            var location = new Android.Locations.LocationManager();
            var notifications = new Android.App.NotificationManager();
            var power = new Android.OS.PowerManager();
            var activities = new Android.App.ActivityManager();
            var keyguard = new Android.App.KeyguardManager();
            RegisterService(Context.DownloadService, () => downloads);
            RegisterService(Context.LocationService, () => location);
            RegisterService(Context.NotificationService, () => notifications);
            RegisterService(Context.PowerService, () => power);
            RegisterService(Context.ActivityService, () => activities);
            RegisterService(Context.KeyguardService, () => keyguard);
            ResetInstalledApps();
        }
    }
}
