// Stand-in for android.webkit.CookieManager: the web view's cookies per host, taken from the
// Set-Cookie headers of loaded pages (or set by the host), sent back with later loads and kept in
// the app's data folder like Android keeps them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Host;
using Newtonsoft.Json;

namespace Android.Webkit
{
    public class CookieManager : Java.Lang.Object
    {
        private readonly object _lock = new object();
        private Dictionary<string, Dictionary<string, string>> _cookies;
        private string _loadedFrom;
        private bool _accept = true;

        public static CookieManager Instance { get; } = new CookieManager();

        private string FilePath => Phone.DataDirectory == null ? null : Path.Combine(Phone.DataDirectory, "webview-cookies.json");

        public void SetAcceptCookie(bool accept)
        {
            _accept = accept;
        }

        public void SetAcceptThirdPartyCookies(WebView webview, bool accept)
        {
            webview.AcceptThirdPartyCookies = accept;
        }

        /// <summary>"name=value; name2=value2" for the URL's host, or null.</summary>
        public string GetCookie(string url)
        {
            var host = HostOf(url);
            lock (_lock)
            {
                var cookies = Load();
                if (host == null || !cookies.TryGetValue(host, out var forHost) || forHost.Count == 0)
                    return null;
                return string.Join("; ", forHost.Select(c => c.Key + "=" + c.Value));
            }
        }

        /// <summary>Sets a cookie ("name=value; attributes") for the URL's host.</summary>
        public void SetCookie(string url, string value)
        {
            var host = HostOf(url);
            // Only the name=value pair and an expiry are used here; Domain, Path, Secure and the
            // other attributes are ignored and cookies are kept under the exact host, so a Domain
            // attribute does not share a cookie with subdomains as it does on Android.
            var pair = value?.Split(';')[0];
            int equals = pair?.IndexOf('=') ?? -1;
            if (host == null || equals <= 0)
                return;
            var name = pair.Substring(0, equals).Trim();
            var cookieValue = pair.Substring(equals + 1).Trim();
            // Only Max-Age=0 or a past Expires removes a cookie here; a negative Max-Age, which
            // also deletes it on Android, keeps it.
            bool expired = value.Split(';').Skip(1).Select(a => a.Trim()).Any(a =>
                a.Equals("Max-Age=0", StringComparison.OrdinalIgnoreCase) ||
                (a.StartsWith("Expires=", StringComparison.OrdinalIgnoreCase) && DateTime.TryParse(a.Substring(8), out var expires) && expires < DateTime.UtcNow));
            lock (_lock)
            {
                var cookies = Load();
                if (!cookies.TryGetValue(host, out var forHost))
                    cookies[host] = forHost = new Dictionary<string, string>();
                if (expired)
                    forHost.Remove(name);
                else
                    forHost[name] = cookieValue;
                Save();
            }
        }

        /// <summary>A Set-Cookie header of a loaded page.</summary>
        internal void Received(string url, string setCookie)
        {
            if (_accept)
                SetCookie(url, setCookie);
        }

        private static string HostOf(string url) => Uri.TryCreate(url, UriKind.Absolute, out var uri) ? uri.Host.ToLowerInvariant() : null;

        private Dictionary<string, Dictionary<string, string>> Load()
        {
            if (_cookies == null || _loadedFrom != FilePath)
            {
                _loadedFrom = FilePath;
                _cookies = _loadedFrom != null && File.Exists(_loadedFrom)
                    ? JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(_loadedFrom))
                    : new Dictionary<string, Dictionary<string, string>>();
            }
            return _cookies;
        }

        private void Save()
        {
            if (_loadedFrom != null && _cookies != null)
                File.WriteAllText(_loadedFrom, JsonConvert.SerializeObject(_cookies));
        }
    }

    public partial class WebView
    {
        internal bool AcceptThirdPartyCookies { get; set; }
    }
}
