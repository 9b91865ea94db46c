// The host side of the Android stand-in: it installs the app, drives its application, activities,
// services and receivers the way Android does, keeps the device's state, and reports every thing
// the device does for the app as one line through Output (the example prints them, tests read Log).
// Areas add their own parts of this partial class in Host/Phone.<Area>.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Linq;

namespace Android.Host
{
    public static partial class Phone
    {
        /// <summary>Every report of the device, as "area: text".</summary>
        public static event Action<string> Output;

        /// <summary>The reports so far, oldest first.</summary>
        public static List<string> Log { get; } = new List<string>();

        /// <summary>The app's folder (the one holding Properties/AndroidManifest.xml, Assets/, Resources/).</summary>
        public static string AppDirectory { get; private set; }

        /// <summary>The app's private storage; kept across restarts of the app.</summary>
        public static string DataDirectory { get; private set; }

        /// <summary>The assemblies of the installed app, its own first.</summary>
        public static List<Assembly> AppAssemblies { get; } = new List<Assembly>();

        public static AppManifest Manifest { get; private set; }

        public static Android.App.Application Application { get; internal set; }

        public static void Report(string area, string text)
        {
            var line = $"{area}: {text}";
            lock (Log)
            {
                Log.Add(line);
            }
            Output?.Invoke(line);
        }

        /// <summary>
        /// Installs the app from its folder on a new phone (the device's settings and state back to
        /// their defaults); the data folder is kept when given, else a new one is made. The app's
        /// assemblies are its own and the ones it references.
        /// </summary>
        public static void Install(string appDirectory, Assembly appAssembly, string dataDirectory = null)
        {
            Destroy();
            Application = null;
            lock (Log)
            {
                Log.Clear();
            }
            AppDirectory = Path.GetFullPath(appDirectory);
            DataDirectory = dataDirectory ?? Path.Combine(Path.GetTempPath(), "android-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataDirectory);
            Manifest = AppManifest.Load(Path.Combine(AppDirectory, "Properties", "AndroidManifest.xml"));
            AppAssemblies.Clear();
            AppAssemblies.Add(appAssembly);
            foreach (var name in appAssembly.GetReferencedAssemblies())
                AppAssemblies.Add(Assembly.Load(name));
            ResetDevice();
            ResetPermissions();
            ResetNotifications();
            ResetShown();
            ResetPush();
            ResetBiometric();
            ResetFacebook();
            (ChosenFiles, GeolocationAllowed) = (null, null);
            lock (_receivers)
            {
                _receivers.Clear();
            }
            lock (_pendingResults)
            {
                _pendingResults.Clear();
            }
            InstallNetwork();
            Report("install", $"{Manifest.Package} {Manifest.VersionName} ({Manifest.VersionCode})");
        }
    }

    /// <summary>What the device reads from the app's AndroidManifest.xml.</summary>
    public sealed class AppManifest
    {
        private static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        public string Package { get; private set; }
        public string VersionName { get; private set; }
        public int VersionCode { get; private set; }
        public List<string> Permissions { get; } = new List<string>();
        public List<string> ProviderAuthorities { get; } = new List<string>();

        public static AppManifest Load(string path)
        {
            var root = XDocument.Load(path).Root;
            var manifest = new AppManifest
            {
                Package = (string)root.Attribute("package"),
                VersionName = (string)root.Attribute(AndroidNs + "versionName"),
                VersionCode = int.Parse((string)root.Attribute(AndroidNs + "versionCode") ?? "0")
            };
            foreach (var permission in root.Elements("uses-permission"))
                manifest.Permissions.Add((string)permission.Attribute(AndroidNs + "name"));
            foreach (var provider in root.Descendants("provider"))
                manifest.ProviderAuthorities.Add(((string)provider.Attribute(AndroidNs + "authorities"))?.Replace("${applicationId}", manifest.Package));
            return manifest;
        }
    }
}
