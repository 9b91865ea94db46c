/*
 * Supplies the shared code, through the Xamarin.Forms dependency registration below, with this
 * app's version name, build code and package identifier from the Android package manager. It also
 * gives the OS release, device name, model and manufacturer, plus fixed notification and
 * push-token values for Android. Every property computes its value again on each read; nothing is
 * cached.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Gartetro.Core.Interfaces;
using System;

[assembly: Xamarin.Forms.Dependency(typeof(Gartetro.Droid.Core.AppInfo))]

namespace Gartetro.Droid.Core
{
    public class AppInfo : IAppInfo
    {
        public string AppVersion
        {
            get
            {
                // Each package property asks the package manager for this app's own package with
                // flags 0, so no optional sections are requested.
                var context = Application.Context;
                var pm = context.PackageManager;
                var packageInfo = pm.GetPackageInfo(context.PackageName, 0);
                return packageInfo.VersionName;
            }
        }
        public string AppBuild
        {
            get
            {
                var context = Application.Context;
                var pm = context.PackageManager;
                var packageInfo = pm.GetPackageInfo(context.PackageName, 0);
                // VersionCode is numeric and is returned as its decimal text, so 42 becomes "42".
                return packageInfo.VersionCode.ToString();
            }
        }

        public string AppIdentifier
        {
            get
            {
                var context = Application.Context;
                var pm = context.PackageManager;
                var packageInfo = pm.GetPackageInfo(context.PackageName, 0);
                return packageInfo.PackageName;
            }
        }


        public Version OsVersion
        {
            get
            {
                try
                {
                    // System.Version needs at least two components, so a release like "13" reads
                    // as 13.0; a release that still does not parse falls back to 0.0.
                    return new Version(Build.VERSION.Release.Contains(".") ? Build.VERSION.Release : Build.VERSION.Release + ".0");
                }
                catch
                {
                    return new Version();
                }
            }
        }


        public string DeviceName
        {
            get
            {
                // The user-set name from system settings is preferred; when it is null, empty or
                // only whitespace, the hardware model from DeviceModel is used instead.
                string name = Settings.System.GetString(Application.Context.ContentResolver, "device_name");
                if (string.IsNullOrWhiteSpace(name))
                    name = DeviceModel;
                return name;
            }
        }

        public string DeviceModel => Build.Model;

        public string DeviceManufacturer => Build.Manufacturer;

        public Gartetro.Models.Enums.NotificationFeatures NotificationFeatures => Gartetro.Models.Enums.NotificationFeatures.All;

        public Gartetro.Models.PushTokenType PushTokenType => Gartetro.Models.PushTokenType.Android;
    }
}
