using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Webkit;
using Microsoft.AppCenter.Crashes;
using Plugin.CurrentActivity;
using Plugin.Settings;
using Gartetro.Droid.Models;
using Gartetro.Models.Enums;
using Gartetro.Utils;
using Xamarin.Essentials;

namespace Gartetro.Droid.Utils
{
    /// <summary>
    /// Enterprise update: asks ApiDomain for the app's newest version, remembers a version the
    /// user skipped, and downloads (and installs) or opens the new version.
    /// </summary>
    public static class AppUpdateUtility
    {
        private const string SkippedUpdateVersionKey = "SkippedUpdateVersion";
        private const string VersionEndpoint = "app/version.json";
        private const string ApkMimeType = "application/vnd.android.package-archive";

        /// <summary>
        /// The newer version the server offers for this app, or null when the app is up to date,
        /// the user skipped that version, or the check failed.
        /// </summary>
        public static async Task<EnterpriseVersionResponse> CheckForUpdate()
        {
            try
            {
                var appInfo = AppUtility.AppInfo;
                var query = new HttpValueCollection();
                query.Add("appIdentifier", appInfo.AppIdentifier);
                query.Add("appVersion", appInfo.AppVersion);
                var uri = new Uri(GartetroApplication.Current.ConfigurationInfo.ApiDomain, $"{VersionEndpoint}?{query}");

                var response = await HttpUtility.GetAsync<EnterpriseVersionResponse>(uri, null);
                if (string.IsNullOrWhiteSpace(response?.Version))
                {
                    return null;
                }

                var skippedVersion = CrossSettings.Current.GetValueOrDefault<string>(SkippedUpdateVersionKey, null);
                if (CompareVersion(appInfo.AppVersion, response.Version) == AppVersionCompareState.Behind && response.Version != skippedVersion)
                {
                    return response;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return null;
        }

        /// <summary>
        /// Where the app's version stands against another: Behind when the other is newer. Versions
        /// that do not parse are Same when their texts are equal, else Behind.
        /// </summary>
        public static AppVersionCompareState CompareVersion(string appVersion, string otherVersion)
        {
            if (Version.TryParse(appVersion, out var app) && Version.TryParse(otherVersion, out var other))
            {
                var compare = app.CompareTo(other);
                return compare == 0 ? AppVersionCompareState.Same : compare > 0 ? AppVersionCompareState.Ahead : AppVersionCompareState.Behind;
            }

            return appVersion == otherVersion ? AppVersionCompareState.Same : AppVersionCompareState.Behind;
        }

        /// <summary>
        /// Remembers the offered version as skipped, so the check does not offer it again.
        /// </summary>
        public static void SaveUpdateCheck(EnterpriseVersionResponse result)
        {
            CrossSettings.Current.AddOrUpdateValue(SkippedUpdateVersionKey, result.Version);
        }

        /// <summary>
        /// A direct download link is downloaded by DownloadManager under the keys DownloadBroadReceiver
        /// reads, which installs the APK when it completes; any other link opens outside the app.
        /// The callback gets whether the update was started.
        /// </summary>
        public static async Task UpdateToVersionAsync(EnterpriseVersionResponse result, Action<bool> callback)
        {
            bool started = false;
            try
            {
                var activity = CrossCurrentActivity.Current.Activity;
                var url = result.DownloadUrl.ToString();

                if (result.IsDirectDownloadUrl)
                {
                    var fileName = URLUtil.GuessFileName(url, null, ApkMimeType);
                    var request = new DownloadManager.Request(Android.Net.Uri.Parse(url));
                    request.SetTitle(fileName);
                    request.SetNotificationVisibility(DownloadVisibility.VisibleNotifyCompleted);
                    request.SetDestinationInExternalPublicDir(Android.OS.Environment.DirectoryDownloads, fileName);

                    var downloadManager = (DownloadManager)activity.GetSystemService(Context.DownloadService);
                    var downloadId = downloadManager.Enqueue(request);

                    await SecureStorage.SetAsync("fileName", fileName);
                    await SecureStorage.SetAsync("downloadId", downloadId.ToString());
                }
                else
                {
                    var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
                    intent.AddFlags(ActivityFlags.NewTask);
                    activity.StartActivity(intent);
                }

                started = true;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            callback?.Invoke(started);
        }
    }
}
