using Plugin.Settings;

namespace Gartetro.Handler
{
    public static class AppHandler
    {
        const string LastAppVersionKey = "LastAppVersion";

        /// <summary>
        /// The app version that last ran, or null on the first start.
        /// </summary>
        public static string GetLastAppVersion() => CrossSettings.Current.GetValueOrDefault<string>(LastAppVersionKey, null);

        public static void SaveLastAppVersion(string version) => CrossSettings.Current.AddOrUpdateValue(LastAppVersionKey, version);
    }
}
