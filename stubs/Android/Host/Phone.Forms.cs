// The host's side of the screen and of the services Xamarin.Forms and Xamarin.Essentials use on
// the device: the screen as Xamarin.Forms sees it, the theme, the clipboard, the secure
// storage (a file in the app's data folder), and the links opened in the browser or the launcher.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Android.Host
{
    public static partial class Phone
    {
        /// <summary>The OS-wide dark theme.</summary>
        public static bool DarkTheme { get; set; }

        /// <summary>The screen now (rotated when sideways), from the device's display metrics.</summary>
        internal static int ScreenWidthNow => DisplayMetrics.WidthPixels;

        internal static int ScreenHeightNow => DisplayMetrics.HeightPixels;

        internal static double ScreenDensity => DisplayMetrics.Density;

        internal static bool ScreenLandscape => ScreenWidthNow > ScreenHeightNow;

        /// <summary>Raised when the activity gets a new configuration (a rotation).</summary>
        internal static event Action ScreenChanged;

        internal static void OnScreenChanged() => ScreenChanged?.Invoke();

        /// <summary>The text on the device's clipboard.</summary>
        public static string ClipboardText { get; internal set; }

        /// <summary>Links the app opened in the browser, oldest first.</summary>
        public static List<string> OpenedInBrowser { get; } = new List<string>();

        /// <summary>Links the app handed to the launcher (other apps), oldest first.</summary>
        public static List<string> OpenedByLauncher { get; } = new List<string>();

        /// <summary>The URI schemes that some app on the device opens.</summary>
        public static HashSet<string> LauncherSchemes { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "http", "https", "mailto", "tel", "sms", "geo", "market"
        };

        private static readonly object _secureStorageLock = new object();

        private static string SecureStorageFile => Path.Combine(DataDirectory, "secure-storage.json");

        /// <summary>What the app keeps in secure storage (a copy).</summary>
        public static Dictionary<string, string> SecureStorage
        {
            get
            {
                lock (_secureStorageLock)
                {
                    return ReadSecureStorage();
                }
            }
        }

        internal static string SecureStorageGet(string key)
        {
            lock (_secureStorageLock)
            {
                return ReadSecureStorage().TryGetValue(key, out var value) ? value : null;
            }
        }

        internal static void SecureStorageSet(string key, string value)
        {
            lock (_secureStorageLock)
            {
                var values = ReadSecureStorage();
                values[key] = value;
                File.WriteAllText(SecureStorageFile, JsonConvert.SerializeObject(values));
            }
            Report("secure storage", $"{key} set");
        }

        internal static bool SecureStorageRemove(string key)
        {
            bool removed;
            lock (_secureStorageLock)
            {
                var values = ReadSecureStorage();
                removed = values.Remove(key);
                File.WriteAllText(SecureStorageFile, JsonConvert.SerializeObject(values));
            }
            if (removed)
                Report("secure storage", $"{key} removed");
            return removed;
        }

        private static Dictionary<string, string> ReadSecureStorage() =>
            File.Exists(SecureStorageFile)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(SecureStorageFile))
                : new Dictionary<string, string>();
    }
}
