// Stand-in for the Android half of Xamarin.Essentials (the package's netstandard build throws off a
// phone): Clipboard, SecureStorage, Browser, Launcher and DeviceDisplay, on the device's state
// (Android.Host.Phone).
using System;
using System.Threading.Tasks;
using Android.Host;

namespace Xamarin.Essentials
{
    public static class Clipboard
    {
        public static Task SetTextAsync(string text)
        {
            Phone.ClipboardText = text;
            Phone.Report("clipboard", text);
            return Task.CompletedTask;
        }
    }

    /// <summary>Values kept in the app's private data, across starts.</summary>
    public static class SecureStorage
    {
        public static Task<string> GetAsync(string key) => Task.FromResult(Phone.SecureStorageGet(key));

        public static Task SetAsync(string key, string value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            Phone.SecureStorageSet(key, value);
            return Task.CompletedTask;
        }

        public static bool Remove(string key) => Phone.SecureStorageRemove(key);
    }

    public static class Browser
    {

        public static Task OpenAsync(Uri uri)
        {
            lock (Phone.OpenedInBrowser)
            {
                Phone.OpenedInBrowser.Add(uri.AbsoluteUri);
            }
            Phone.Report("browser", uri.AbsoluteUri);
            return Task.CompletedTask;
        }
    }

    public static class Launcher
    {
        /// <summary>Opens the URI in the app that handles its scheme; false when none does.</summary>
        public static Task<bool> TryOpenAsync(Uri uri)
        {
            // Whether an app opens the URI is decided here by its scheme alone, from
            // Phone.LauncherSchemes. Essentials instead asks the package manager for activities
            // that handle a view intent.
            if (!Phone.LauncherSchemes.Contains(uri.Scheme))
            {
                Phone.Report("launcher", $"no app opens {uri.OriginalString}");
                return Task.FromResult(false);
            }
            lock (Phone.OpenedByLauncher)
            {
                Phone.OpenedByLauncher.Add(uri.OriginalString);
            }
            Phone.Report("launcher", uri.OriginalString);
            return Task.FromResult(true);
        }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(
            Phone.ScreenWidthNow,
            Phone.ScreenHeightNow,
            Phone.ScreenDensity,
            Phone.ScreenLandscape ? DisplayOrientation.Landscape : DisplayOrientation.Portrait);
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density, DisplayOrientation orientation)
        {
            Width = width;
            Height = height;
            Density = density;
            Orientation = orientation;
        }

        /// <summary>In pixels.</summary>
        public double Width { get; }

        /// <summary>In pixels.</summary>
        public double Height { get; }

        public double Density { get; }

        public DisplayOrientation Orientation { get; }

        public override string ToString() => $"Height: {Height}, Width: {Width}, Density: {Density}, Orientation: {Orientation}";
    }

    public enum DisplayOrientation
    {
        Unknown = 0,
        Portrait = 1,
        Landscape = 2
    }
}
