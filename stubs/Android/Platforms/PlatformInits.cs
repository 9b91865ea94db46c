// Stand-in for the Android Init calls of ZXing.Net.Mobile.Forms, FFImageLoading.Forms and
// Rg.Plugins.Popup. The scanner, the image cache and the popups need no other setup on this
// device, so each Init records and reports that it ran.
using Android.Content;
using Android.Host;

namespace ZXing.Net.Mobile.Android
{
    /// <summary>What ZXing.Net.Mobile's Android part has been set up for.</summary>
    internal static class ScannerPlatform
    {
        internal static bool FormsInitialized;
    }
}

namespace ZXing.Net.Mobile.Forms.Android
{
    public static class Platform
    {
        public static void Init()
        {
            ZXing.Net.Mobile.Android.ScannerPlatform.FormsInitialized = true;
            Phone.Report("zxing", "ZXing.Net.Mobile.Forms initialized");
        }
    }
}

namespace FFImageLoading.Forms.Platform
{
    public static class CachedImageRenderer
    {
        public static bool Initialized { get; private set; }

        public static void Init(bool? enableFastRenderer)
        {
            Initialized = true;
            Phone.Report("ffimageloading", "CachedImageRenderer initialized" + (enableFastRenderer == true ? " (fast renderer)" : ""));
        }
    }
}

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        public static bool IsInitialized { get; private set; }

        public static Context Context { get; private set; }

        public static void Init(Context context)
        {
            Context = context;
            IsInitialized = true;
            Phone.Report("popup", "Rg.Plugins.Popup initialized");
        }
    }
}
