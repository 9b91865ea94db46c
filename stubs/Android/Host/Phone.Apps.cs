// The other apps on the device (host-settable: Phone.InstalledApps) and how an intent resolves to
// one of their activities; the intents the app started for them are kept in Phone.StartedIntents.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;

namespace Android.Host
{
    /// <summary>An app installed on the device beside the app under test.</summary>
    public sealed class InstalledApp
    {
        public InstalledApp(string packageName, string label, params InstalledActivity[] activities)
        {
            PackageName = packageName;
            Label = label;
            Activities.AddRange(activities);
        }

        public string PackageName { get; }
        public string Label { get; }
        public bool Enabled { get; set; } = true;
        public string VersionName { get; set; } = "1.0";
        public int VersionCode { get; set; } = 1;
        public List<InstalledActivity> Activities { get; } = new List<InstalledActivity>();
    }

    /// <summary>An activity of an installed app and the intents it answers (its intent filter).</summary>
    public sealed class InstalledActivity
    {
        public InstalledActivity(string name, string[] actions, string[] schemes = null, string[] mimeTypes = null)
        {
            Name = name;
            Actions = actions;
            Schemes = schemes ?? new string[0];
            MimeTypes = mimeTypes ?? new string[0];
        }

        public string Name { get; }
        public string[] Actions { get; }
        public string[] Schemes { get; }
        public string[] MimeTypes { get; }

        public bool Handles(Intent intent)
        {
            // An intent with no action always fails here, and categories are never checked;
            // Android lets a null action pass when the filter lists at least one action, and
            // requires each of the intent's categories (with DEFAULT for an implicit start) to be
            // in the filter.
            if (!Actions.Contains(intent.Action))
                return false;
            // When the filter lists MIME types but no schemes, data with any scheme passes here,
            // unlike Android, where such a filter lets only content: and file: URIs pass the data
            // test.
            if (Schemes.Length > 0 ? intent.Data == null || !Schemes.Contains(intent.Data.Scheme) : intent.Data != null && MimeTypes.Length == 0)
                return false;
            if (MimeTypes.Length == 0)
                return intent.Type == null;
            return intent.Type != null && MimeTypes.Any(pattern => MimeMatches(pattern, intent.Type));
        }

        private static bool MimeMatches(string pattern, string type)
        {
            if (pattern == "*/*" || pattern == type)
                return true;
            return pattern.EndsWith("/*") && type.StartsWith(pattern.Substring(0, pattern.Length - 1));
        }
    }

    /// <summary>An intent the app started for another app, and the app that got it.</summary>
    public sealed class StartedIntent
    {
        internal StartedIntent(Intent intent, string packageName, int? requestCode, Android.App.Activity activity)
        {
            Intent = intent;
            PackageName = packageName;
            RequestCode = requestCode;
            Activity = activity;
        }

        public Intent Intent { get; }
        public string PackageName { get; }
        public int? RequestCode { get; }
        internal Android.App.Activity Activity { get; }
    }

    public static partial class Phone
    {
        /// <summary>The device's other apps; change the list to change what the device can do.</summary>
        public static List<InstalledApp> InstalledApps { get; } = new List<InstalledApp>();

        /// <summary>Intents that went to other apps, oldest first.</summary>
        public static List<StartedIntent> StartedIntents { get; } = new List<StartedIntent>();

        private static void ResetInstalledApps()
        {
            lock (InstalledApps)
            {
                InstalledApps.Clear();
                InstalledApps.Add(new InstalledApp("com.android.chrome", "Chrome",
                    new InstalledActivity("com.google.android.apps.chrome.Main", new[] { Intent.ActionMain }),
                    new InstalledActivity("com.google.android.apps.chrome.IntentDispatcher", new[] { Intent.ActionView }, new[] { "http", "https" })));
                InstalledApps.Add(new InstalledApp("com.android.camera2", "Camera",
                    new InstalledActivity("com.android.camera.CaptureActivity", new[] { Android.Provider.MediaStore.ActionImageCapture }),
                    new InstalledActivity("com.android.camera.VideoCamera", new[] { Android.Provider.MediaStore.ActionVideoCapture })));
                InstalledApps.Add(new InstalledApp("com.google.android.packageinstaller", "Package installer",
                    new InstalledActivity("com.android.packageinstaller.InstallStart", new[] { Intent.ActionView }, new[] { "content", "file" }, new[] { "application/vnd.android.package-archive" })));
                InstalledApps.Add(new InstalledApp("com.android.documentsui", "Files",
                    new InstalledActivity("com.android.documentsui.picker.PickActivity", new[] { Intent.ActionGetContent }, null, new[] { "*/*" }),
                    new InstalledActivity("com.android.documentsui.files.FilesActivity", new[] { Intent.ActionView }, new[] { "content", "file" }, new[] { "*/*" })));
                InstalledApps.Add(new InstalledApp("com.android.settings", "Settings",
                    new InstalledActivity("com.android.settings.applications.InstalledAppDetails", new[] { Android.Provider.Settings.ActionApplicationDetailsSettings }, new[] { "package" }),
                    new InstalledActivity("com.android.settings.fuelgauge.RequestIgnoreBatteryOptimizations", new[] { Android.Provider.Settings.ActionRequestIgnoreBatteryOptimizations }, new[] { "package" }),
                    new InstalledActivity("com.android.settings.Settings$LocationSettingsActivity", new[] { Android.Provider.Settings.ActionLocationSourceSettings })));
                InstalledApps.Add(new InstalledApp("com.google.android.dialer", "Phone",
                    new InstalledActivity("com.android.dialer.DialtactsActivity", new[] { Intent.ActionView, "android.intent.action.DIAL" }, new[] { "tel" })));
                InstalledApps.Add(new InstalledApp("com.google.android.gm", "Gmail",
                    new InstalledActivity("com.google.android.gm.ComposeActivityGmailExternal", new[] { Intent.ActionView, "android.intent.action.SENDTO" }, new[] { "mailto" })));
                InstalledApps.Add(new InstalledApp("com.android.providers.downloads", "Download Manager"));
            }
        }

        internal static InstalledApp FindInstalledApp(string packageName)
        {
            lock (InstalledApps)
            {
                return InstalledApps.FirstOrDefault(app => app.PackageName == packageName);
            }
        }

        /// <summary>The other apps' activities that answer the intent.</summary>
        internal static IEnumerable<ResolveInfo> ResolveActivities(Intent intent)
        {
            List<InstalledApp> apps;
            lock (InstalledApps)
            {
                apps = InstalledApps.ToList();
            }
            foreach (var app in apps)
            {
                if (!app.Enabled || (intent.Package != null && intent.Package != app.PackageName))
                    continue;
                foreach (var activity in app.Activities)
                {
                    bool match = intent.Component != null
                        ? intent.Component.PackageName == app.PackageName && intent.Component.ClassName == activity.Name
                        : activity.Handles(intent);
                    if (match)
                        yield return new ResolveInfo(new ActivityInfo(app.PackageName, activity.Name));
                }
            }
        }
    }
}
