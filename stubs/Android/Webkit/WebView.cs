// Stand-in for android.webkit.WebView (and android.widget.AbsoluteLayout, its base): loads the
// main-frame page for real over HTTP (the `.example` hosts go to the local server the device is
// pointed at, see Android.Host.Phone.ExampleHostsServer), keeps the history, the cookies and the
// JavaScript interfaces, and reports started, finished, errors and HTTP errors to the installed
// WebViewClient on the main loop. There is no JavaScript engine: evaluated scripts are kept and
// reported, and the host plays the page (Android.Host.Phone.CallBridge, TapLink, ...).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Host;
using Android.Net.Http;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public partial class AbsoluteLayout : ViewGroup
    {
        public AbsoluteLayout(Context context) : base(context)
        {
        }

        public AbsoluteLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public AbsoluteLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public AbsoluteLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}

namespace Android.Webkit
{
    public partial class WebView : Android.Widget.AbsoluteLayout
    {
        /// <summary>
        /// The system proxy is never used here, whereas an Android web view follows the device's
        /// proxy settings.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient(new SocketsHttpHandler
        {
            UseProxy = false,
            AllowAutoRedirect = false,
            UseCookies = false,
            ConnectTimeout = TimeSpan.FromSeconds(10)
        })
        {
            Timeout = TimeSpan.FromSeconds(30)
        };

        private readonly List<string> _history = new List<string>();
        private int _historyIndex = -1;
        private int _loadId;
        private CancellationTokenSource _loadCancel;
        private readonly Dictionary<string, Java.Lang.Object> _interfaces = new Dictionary<string, Java.Lang.Object>();
        private bool _destroyed;

        public WebView(Context context) : base(context)
        {
            Created();
        }

        public WebView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Created();
        }

        public WebView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Created();
        }

        public WebView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Created();
        }

        private void Created()
        {
            Phone.WebViewCreated(this);
        }

        public WebSettings Settings { get; } = new WebSettings();

        public WebViewClient WebViewClient { get; private set; } = new WebViewClient();

        public WebChromeClient WebChromeClient { get; private set; }

        internal IDownloadListener DownloadListener { get; private set; }

        /// <summary>The URL of the current page (the one being loaded once it has started).</summary>
        public virtual string Url { get; private set; }

        /// <summary>The URL the current page was first asked for, before redirects.</summary>
        public virtual string OriginalUrl { get; private set; }

        /// <summary>The text of the current page, as the server sent it.</summary>
        internal string PageContent { get; private set; }

        public IReadOnlyDictionary<string, Java.Lang.Object> JavascriptInterfaces => _interfaces;

        internal bool TimersPaused { get; private set; }

        internal bool IsPaused { get; private set; }

        public virtual void SetWebViewClient(WebViewClient client)
        {
            WebViewClient = client ?? new WebViewClient();
        }

        public virtual void SetWebChromeClient(WebChromeClient client)
        {
            WebChromeClient = client;
        }

        public virtual void SetDownloadListener(IDownloadListener listener)
        {
            DownloadListener = listener;
        }

        public virtual void LoadUrl(string url)
        {
            LoadUrl(url, null);
        }

        public virtual void LoadUrl(string url, IDictionary<string, string> additionalHttpHeaders)
        {
            Navigate(url, additionalHttpHeaders, -1, false);
        }

        public virtual void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            if (Destroyed("load data"))
                return;
            int id = StartLoad();
            Url = OriginalUrl = baseUrl ?? "about:blank";
            PageContent = data;
            Phone.Report("web", $"load data ({mimeType}, {data?.Length ?? 0} chars) at {Url}");
            var url = Url;
            Looper.MainLooper.Post(() =>
            {
                if (id != _loadId)
                    return;
                WebViewClient.OnPageStarted(this, url, null);
                Commit(historyUrl ?? "about:blank", -1);
                WebViewClient.OnPageFinished(this, url);
            });
        }

        public virtual void Reload()
        {
            if (Url != null)
                Navigate(Url, null, _historyIndex, false);
        }

        public virtual void StopLoading()
        {
            _loadId++;
            _loadCancel?.Cancel();
        }

        public virtual bool CanGoBack() => _historyIndex > 0;

        public virtual void GoBack()
        {
            if (CanGoBack())
                Navigate(_history[_historyIndex - 1], null, _historyIndex - 1, false);
        }

        public virtual WebBackForwardList CopyBackForwardList() => new WebBackForwardList(_history.ToList(), _historyIndex);

        public virtual void ClearCache(bool includeDiskFiles)
        {
            // Nothing is cached here, so this only reports; on Android it clears the resource
            // cache shared by all the app's web views.
            Phone.Report("web", "cache cleared" + (includeDiskFiles ? " (with disk files)" : ""));
        }

        public virtual void EvaluateJavascript(string script, IValueCallback resultCallback)
        {
            Phone.JavaScriptEvaluated(script);
            if (resultCallback != null)
                Looper.MainLooper.Post(() => resultCallback.OnReceiveValue("null"));
        }

        public virtual void AddJavascriptInterface(Java.Lang.Object @object, string name)
        {
            // The dictionary changes at once here, whereas Android makes the object visible to
            // JavaScript only from the next page load.
            _interfaces[name] = @object;
            Phone.Report("web", $"JavaScript interface {name} added ({@object?.GetType().Name})");
        }

        public virtual void RemoveJavascriptInterface(string name)
        {
            if (_interfaces.Remove(name))
                Phone.Report("web", $"JavaScript interface {name} removed");
        }

        public virtual void OnResume()
        {
            IsPaused = false;
        }

        public virtual void OnPause()
        {
            IsPaused = true;
        }

        public virtual void PauseTimers()
        {
            // Only this web view is marked here, whereas Android's PauseTimers is a global request
            // that pauses the timers of all web views.
            TimersPaused = true;
        }

        public virtual void ResumeTimers()
        {
            TimersPaused = false;
        }

        public virtual void Destroy()
        {
            if (_destroyed)
                return;
            StopLoading();
            _destroyed = true;
            Phone.WebViewDestroyed(this);
            Phone.Report("web", "web view destroyed");
        }

        private bool Destroyed(string what)
        {
            if (_destroyed)
                Phone.Report("web", $"{what} ignored: the web view is destroyed");
            return _destroyed;
        }

        private int StartLoad()
        {
            _loadCancel?.Cancel();
            _loadCancel = new CancellationTokenSource();
            return ++_loadId;
        }

        /// <summary>
        /// A main-frame navigation: started now, fetched in the background, then committed to the
        /// history (or to the given history entry when going back) and finished on the main loop.
        /// </summary>
        internal void Navigate(string url, IDictionary<string, string> headers, int historyIndex, bool hasGesture)
        {
            if (url == null || Destroyed("load " + url))
                return;
            int id = StartLoad();
            var cancel = _loadCancel.Token;
            OriginalUrl = url;
            var requestHeaders = new Dictionary<string, string>(headers ?? new Dictionary<string, string>());
            Phone.Report("web", $"load {url}" + (requestHeaders.Count > 0 ? " with " + string.Join(", ", requestHeaders.Select(h => h.Key + ": " + h.Value)) : ""));
            Start(id, url);
            Fetch(id, url, requestHeaders, historyIndex, hasGesture, 0, cancel);
        }

        /// <summary>
        /// A main-frame navigation whose certificate is refused: the client's OnReceivedSslError
        /// decides through the handler whether the page is fetched after all.
        /// </summary>
        internal void NavigateWithSslError(string url, SslError error)
        {
            if (url == null || Destroyed("load " + url))
                return;
            int id = StartLoad();
            var cancel = _loadCancel.Token;
            OriginalUrl = url;
            Phone.Report("web", $"load {url}: the certificate is not trusted");
            Start(id, url);
            Looper.MainLooper.Post(() =>
            {
                if (id != _loadId)
                    return;
                WebViewClient.OnReceivedSslError(this, new SslErrorHandler(proceed =>
                {
                    if (id != _loadId)
                        return;
                    Phone.Report("web", $"certificate of {url} {(proceed ? "accepted" : "refused")} by the app");
                    if (proceed)
                        Fetch(id, url, new Dictionary<string, string>(), -1, false, 0, cancel);
                    else
                        Looper.MainLooper.Post(() =>
                        {
                            if (id == _loadId)
                                WebViewClient.OnPageFinished(this, url);
                        });
                }), error);
            });
        }

        private void Start(int id, string url)
        {
            Url = url;
            Looper.MainLooper.Post(() =>
            {
                if (id == _loadId)
                    WebViewClient.OnPageStarted(this, url, null);
            });
        }

        private void Fetch(int id, string url, Dictionary<string, string> headers, int historyIndex, bool hasGesture, int redirects, CancellationToken cancel)
        {
            var userAgent = Settings.UserAgentString;
            Looper.MainLooper.OperationStarted();
            Task.Run(async () =>
            {
                try
                {
                    var result = await FetchAsync(url, headers, userAgent, cancel);
                    Looper.MainLooper.Post(() => Complete(id, url, headers, historyIndex, hasGesture, redirects, cancel, result));
                }
                finally
                {
                    Looper.MainLooper.OperationCompleted();
                }
            });
        }

        private void Complete(int id, string url, Dictionary<string, string> headers, int historyIndex, bool hasGesture, int redirects, CancellationToken cancel, FetchResult result)
        {
            if (id != _loadId)
                return;
            var request = new WebResourceRequest(url, hasGesture);

            if (result.Response != null && result.Response.StatusCode >= 300 && result.Response.StatusCode < 400 && result.Location != null && redirects < 20)
            {
                var target = new Uri(new Uri(url), result.Location).ToString();
                Phone.Report("web", $"{url} redirects to {target}");
                var redirect = new WebResourceRequest(target, false);
                if (WebViewClient.ShouldOverrideUrlLoading(this, redirect))
                {
                    Phone.Report("web", $"redirect to {target} taken by the app");
                    return;
                }
                Start(id, target);
                Fetch(id, target, headers, historyIndex, false, redirects + 1, cancel);
                return;
            }

            PageContent = result.Content;
            Commit(url, historyIndex);
            if (result.Error != null)
            {
                Phone.Report("web", $"error {result.Error.Description} ({(int)result.Error.ErrorCode}) at {url}");
                WebViewClient.OnReceivedError(this, request, result.Error);
            }
            else if (result.Response.StatusCode >= 400)
            {
                Phone.Report("web", $"HTTP error {result.Response.StatusCode} {result.Response.ReasonPhrase} at {url}");
                WebViewClient.OnReceivedHttpError(this, request, result.Response);
            }
            else
            {
                Phone.Report("web", $"page {url} ({result.Response.StatusCode})");
            }
            if (id == _loadId)
                WebViewClient.OnPageFinished(this, url);
        }

        private void Commit(string url, int historyIndex)
        {
            if (historyIndex >= 0 && historyIndex < _history.Count)
            {
                _history[historyIndex] = url;
                _historyIndex = historyIndex;
                return;
            }
            if (_historyIndex >= 0 && _history[_historyIndex] == url)
                return;
            _history.RemoveRange(_historyIndex + 1, _history.Count - _historyIndex - 1);
            _history.Add(url);
            _historyIndex = _history.Count - 1;
        }

        private sealed class FetchResult
        {
            public WebResourceResponse Response;
            public WebResourceError Error;
            public string Location;
            public string Content;
        }

        private static async Task<FetchResult> FetchAsync(string url, Dictionary<string, string> headers, string userAgent, CancellationToken cancel)
        {
            if (url == "about:blank")
                return new FetchResult { Response = new WebResourceResponse("text/html", "utf-8", 200, "OK", new Dictionary<string, string>()), Content = "" };
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
                return Failed(ClientError.BadUrl, "net::ERR_INVALID_URL");
            // Only http, https and about:blank load here; data:, file: and javascript: URLs, which
            // an Android web view handles, fail as an unknown scheme.
            if (uri.Scheme != "http" && uri.Scheme != "https")
                return Failed(ClientError.UnsupportedScheme, "net::ERR_UNKNOWN_URL_SCHEME");

            var target = Phone.WebTarget(uri);
            if (target == null)
                return Failed(ClientError.HostLookup, "net::ERR_NAME_NOT_RESOLVED");

            var message = new HttpRequestMessage(HttpMethod.Get, target);
            message.Headers.Host = uri.IsDefaultPort ? uri.Host : uri.Authority;
            if (!string.IsNullOrEmpty(userAgent))
                message.Headers.TryAddWithoutValidation("User-Agent", userAgent);
            var cookie = CookieManager.Instance.GetCookie(url);
            if (!string.IsNullOrEmpty(cookie))
                message.Headers.TryAddWithoutValidation("Cookie", cookie);
            foreach (var header in headers)
                message.Headers.TryAddWithoutValidation(header.Key, header.Value);

            try
            {
                using (var response = await Http.SendAsync(message, cancel))
                {
                    var responseHeaders = response.Headers.Concat(response.Content.Headers)
                        .GroupBy(h => h.Key)
                        .ToDictionary(g => g.Key, g => string.Join(", ", g.SelectMany(h => h.Value)));
                    if (response.Headers.TryGetValues("Set-Cookie", out var setCookies))
                    {
                        foreach (var setCookie in setCookies)
                            CookieManager.Instance.Received(url, setCookie);
                    }
                    var content = await response.Content.ReadAsStringAsync();
                    var mediaType = response.Content.Headers.ContentType;
                    return new FetchResult
                    {
                        Response = new WebResourceResponse(mediaType?.MediaType ?? "text/html", mediaType?.CharSet ?? "utf-8", (int)response.StatusCode, response.ReasonPhrase ?? response.StatusCode.ToString(), responseHeaders),
                        Location = response.Headers.Location?.OriginalString,
                        Content = content
                    };
                }
            }
            catch (OperationCanceledException) when (cancel.IsCancellationRequested)
            {
                return Failed(ClientError.Unknown, "net::ERR_ABORTED");
            }
            catch (OperationCanceledException)
            {
                return Failed(ClientError.Timeout, "net::ERR_TIMED_OUT");
            }
            catch (HttpRequestException e)
            {
                var socket = e.InnerException as SocketException ?? e.InnerException?.InnerException as SocketException;
                switch (socket?.SocketErrorCode)
                {
                    case SocketError.ConnectionRefused:
                        return Failed(ClientError.Connect, "net::ERR_CONNECTION_REFUSED");
                    case SocketError.HostNotFound:
                    case SocketError.NoData:
                    case SocketError.TryAgain:
                        return Failed(ClientError.HostLookup, "net::ERR_NAME_NOT_RESOLVED");
                    case SocketError.TimedOut:
                        return Failed(ClientError.Timeout, "net::ERR_TIMED_OUT");
                    case SocketError.NetworkUnreachable:
                    case SocketError.HostUnreachable:
                        return Failed(ClientError.Connect, "net::ERR_ADDRESS_UNREACHABLE");
                    default:
                        return Failed(ClientError.Unknown, "net::ERR_FAILED");
                }
            }
        }

        private static FetchResult Failed(ClientError code, string description) =>
            new FetchResult { Error = new WebResourceError(code, description), Content = "" };
    }

    /// <summary>A copy of the web view's history.</summary>
    public class WebBackForwardList : Java.Lang.Object
    {
        private readonly List<string> _urls;

        internal WebBackForwardList(List<string> urls, int currentIndex)
        {
            _urls = urls;
            CurrentIndex = currentIndex;
        }

        public int CurrentIndex { get; }

        public WebHistoryItem GetItemAtIndex(int index) => index >= 0 && index < _urls.Count ? new WebHistoryItem(_urls[index]) : null;
    }

    public class WebHistoryItem : Java.Lang.Object
    {
        internal WebHistoryItem(string url)
        {
            Url = url;
            // Both hold the same URL here; Android's OriginalUrl is the URL first requested,
            // before redirects.
            OriginalUrl = url;
        }

        public string Url { get; }

        public string OriginalUrl { get; }
    }

    /// <summary>
    /// A value handed back to the page: a script result (string), a chosen file (Android.Net.Uri),
    /// chosen files (Android.Net.Uri[]) or null. (Java's Object parameter; object here, as the
    /// stand-in's Java.Lang.Object has no conversions from strings and arrays.)
    /// </summary>
    public interface IValueCallback
    {
        void OnReceiveValue(object value);
    }

    public interface IDownloadListener
    {
        void OnDownloadStart(string url, string userAgent, string contentDisposition, string mimetype, long contentLength);
    }

    /// <summary>Marks a method the page may call through an interface given to AddJavascriptInterface.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class JavascriptInterfaceAttribute : Attribute
    {
    }
}
