using System;

namespace Gartetro.Utils
{
    /// <summary>
    /// Remembers the web view's last page, so the next navigation can be compared with it.
    /// </summary>
    public class ApplicationNavigation
    {
        public static ApplicationNavigation Instance { get; } = new ApplicationNavigation();

        public Uri PreviousUri { get; private set; }

        /// <summary>
        /// Whether PreviousUri has finished loading or was only requested.
        /// </summary>
        public bool IsPreviousUriLoaded { get; private set; }

        public void OnPageRequested(Uri uri, bool isLoaded)
        {
            PreviousUri = uri;
            IsPreviousUriLoaded = isLoaded;
        }

        /// <summary>
        /// The page that finished may be another than the one requested, after a redirect.
        /// </summary>
        public void OnPageLoaded(string url)
        {
            OnPageRequested(HttpUtility.GetUri(url), true);
        }
    }
}
