// Stand-in for android.webkit.WebSettings: the settings of one web view, kept as set. The user
// agent starts as the one an Android System WebView would send.
namespace Android.Webkit
{
    public class WebSettings : Java.Lang.Object
    {
        public enum RenderPriority
        {
            Normal = 0,
            High = 1
        }

        /// <summary>
        /// Fixed here, whereas Android builds the default user agent from the device's own system
        /// and WebView versions.
        /// </summary>
        internal const string DefaultUserAgent = "Mozilla/5.0 (Linux; Android 14; Pixel 7 Build/UQ1A.240205.004; wv) AppleWebKit/537.36 (KHTML, like Gecko) Version/4.0 Chrome/120.0.6099.230 Mobile Safari/537.36";

        private string _userAgent = DefaultUserAgent;

        /// <summary>Setting null goes back to the default user agent, as on Android.</summary>
        public string UserAgentString
        {
            get => _userAgent;
            set => _userAgent = value ?? DefaultUserAgent;
        }

        public bool AllowFileAccess { get; set; } = true;
        public bool AllowFileAccessFromFileURLs { get; set; }
        public bool AllowUniversalAccessFromFileURLs { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public bool DisplayZoomControls { get; set; } = true;
        public bool JavaScriptEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool DatabaseEnabled { get; set; }
        public string DatabasePath { get; set; }
        public MixedContentHandling MixedContentMode { get; set; } = MixedContentHandling.NeverAllow;
        public bool UseWideViewPort { get; set; }
        public bool LoadWithOverviewMode { get; set; }

        internal RenderPriority Priority { get; private set; } = RenderPriority.Normal;
        internal bool GeolocationEnabled { get; private set; } = true;
        internal string GeolocationDatabasePath { get; private set; }
        internal bool SupportZoom { get; private set; } = true;

        public void SetRenderPriority(RenderPriority priority) => Priority = priority;

        public void SetGeolocationEnabled(bool flag) => GeolocationEnabled = flag;

        public void SetGeolocationDatabasePath(string databasePath) => GeolocationDatabasePath = databasePath;

        public void SetSupportZoom(bool support) => SupportZoom = support;
    }

    /// <summary>
    /// Android also has CompatibilityMode, which is not defined here.
    /// </summary>
    public enum MixedContentHandling
    {
        AlwaysAllow = 0,
        NeverAllow = 1
    }
}
