// Stand-in for android.content.pm.PackageManager: the installed app's package info (from its
// manifest) and the other apps on the device (Android.Host.Phone.InstalledApps, host-settable),
// which answer intents such as a camera capture or a browser link.
using System.Collections.Generic;
using System.Linq;
using Android.Host;

namespace Android.Content.PM
{
    public class PackageManager : Java.Lang.Object
    {
        internal PackageManager()
        {
        }

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName == Phone.Manifest.Package)
                return new PackageInfo(packageName, Phone.Manifest.VersionName, Phone.Manifest.VersionCode);
            var app = Phone.FindInstalledApp(packageName);
            if (app == null)
                throw new NameNotFoundException(packageName);
            return new PackageInfo(app.PackageName, app.VersionName, app.VersionCode);
        }

        /// <summary>The app's launcher activity, with ACTION_MAIN and CATEGORY_LAUNCHER; null for a package without one.</summary>
        public Intent GetLaunchIntentForPackage(string packageName)
        {
            string activity = null;
            if (packageName == Phone.Manifest.Package)
                activity = Phone.MainLauncherActivityType()?.FullName;
            else
                activity = Phone.FindInstalledApp(packageName)?.Activities.FirstOrDefault(a => a.Actions.Contains(Intent.ActionMain))?.Name;
            if (activity == null)
                return null;
            // Android's launch intent also carries FLAG_ACTIVITY_NEW_TASK, which is left off here.
            // For other apps this takes the first activity with ACTION_MAIN without checking for
            // the launcher category.
            var intent = new Intent(Intent.ActionMain);
            intent.AddCategory(Intent.CategoryLauncher);
            intent.SetPackage(packageName);
            intent.SetComponent(new ComponentName(packageName, activity));
            return intent;
        }

        /// <summary>The installed apps' activities that handle the intent.</summary>
        public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags) => Phone.ResolveActivities(intent).ToList();

        /// <summary>
        /// When several activities match, this returns the first one. Android instead returns its
        /// resolver activity unless one of them is the default.
        /// </summary>
        public ResolveInfo ResolveActivity(Intent intent, PackageInfoFlags flags) => Phone.ResolveActivities(intent).FirstOrDefault();

        public IList<ApplicationInfo> GetInstalledApplications(PackageInfoFlags flags)
        {
            var list = new List<ApplicationInfo> { new ApplicationInfo(Phone.Manifest.Package, true) };
            lock (Phone.InstalledApps)
            {
                list.AddRange(Phone.InstalledApps.Select(app => new ApplicationInfo(app.PackageName, app.Enabled)));
            }
            return list;
        }

        public class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }
    }

    public class PackageInfo : Java.Lang.Object
    {
        internal PackageInfo(string packageName, string versionName, int versionCode)
        {
            PackageName = packageName;
            VersionName = versionName;
            VersionCode = versionCode;
        }

        public string PackageName { get; }

        public string VersionName { get; }

        public int VersionCode { get; }
    }

    public class ApplicationInfo : Java.Lang.Object
    {
        internal ApplicationInfo(string packageName, bool enabled)
        {
            PackageName = packageName;
            Enabled = enabled;
        }

        public string PackageName { get; }

        public bool Enabled { get; }
    }

    public class ActivityInfo : Java.Lang.Object
    {
        internal ActivityInfo(string packageName, string name)
        {
            PackageName = packageName;
            Name = name;
        }

        public string PackageName { get; }

        /// <summary>The activity's class name.</summary>
        public string Name { get; }

        internal ComponentName ComponentName => new ComponentName(PackageName, Name);
    }

    public class ResolveInfo : Java.Lang.Object
    {
        internal ResolveInfo(ActivityInfo activityInfo)
        {
            ActivityInfo = activityInfo;
        }

        public ActivityInfo ActivityInfo { get; }
    }

    [System.Flags]
    public enum PackageInfoFlags
    {
        MetaData = 0x80
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
        User = 2,
        Nosensor = 5,
        SensorLandscape = 6,
        SensorPortrait = 7,
        ReverseLandscape = 8,
        ReversePortrait = 9,
        UserLandscape = 11,
        UserPortrait = 12,
        Locked = 14
    }

    [System.Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleInstance = 3
    }
}
