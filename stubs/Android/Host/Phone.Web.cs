// The host's side of the web view: the app's current WebView, the JavaScript it evaluated, and the
// page's own acts played by the host (a NativeBridge call, a tapped link, a download link, a file
// input, a geolocation request, a video going full screen, a certificate error).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.OS;
using Android.Webkit;

namespace Android.Host
{
    public static partial class Phone
    {
        private static readonly List<WebView> _webViews = new List<WebView>();

        /// <summary>The app's current web view (the latest one made and not destroyed), or null.</summary>
        public static WebView WebView
        {
            get
            {
                lock (_webViews)
                {
                    return _webViews.LastOrDefault();
                }
            }
        }

        /// <summary>Every script the app evaluated in its pages, oldest first.</summary>
        public static List<string> JavaScript { get; } = new List<string>();

        /// <summary>What the page's last file input received: the files' URIs, or null for nothing.</summary>
        public static string[] ChosenFiles { get; private set; }

        /// <summary>The app's last answer to a page's geolocation request (null before any).</summary>
        public static bool? GeolocationAllowed { get; private set; }

        internal static void WebViewCreated(WebView view)
        {
            lock (_webViews)
            {
                _webViews.Add(view);
            }
        }

        internal static void WebViewDestroyed(WebView view)
        {
            lock (_webViews)
            {
                _webViews.Remove(view);
            }
        }

        internal static void JavaScriptEvaluated(string script)
        {
            lock (JavaScript)
            {
                JavaScript.Add(script);
            }
            Report("js", script);
        }

        /// <summary>
        /// Where the web view sends a request for the URI: `.example` hosts go to the local server
        /// (plain http, the path and query kept), other hosts are asked for as they are. Null when
        /// the host cannot be resolved.
        /// </summary>
        internal static System.Uri WebTarget(System.Uri uri)
        {
            if (!IsExampleHost(uri.Host))
                return uri;
            var server = ExampleHostsServer;
            return server == null ? null : new System.Uri(server, uri.PathAndQuery);
        }

        /// <summary>
        /// The page calls NativeBridge.&lt;methodName&gt;(argument): the [Export(methodName)] method of the
        /// interface object given to AddJavascriptInterface runs on the JavaBridge thread while the
        /// main loop keeps running. The argument text is converted to the parameter's type (string,
        /// bool, int). Returns the method's result as text (null for none).
        /// </summary>
        public static string CallBridge(string methodName, string argument = null)
        {
            var view = WebView ?? throw new InvalidOperationException("The app has no web view.");
            object target = null;
            MethodInfo method = null;
            foreach (var item in view.JavascriptInterfaces)
            {
                method = item.Value.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                    .FirstOrDefault(m => m.GetCustomAttribute<Java.Interop.ExportAttribute>()?.Name == methodName);
                if (method != null)
                {
                    target = item.Value;
                    Report("bridge", $"{item.Key}.{methodName}({argument})");
                    break;
                }
            }
            if (method == null)
            {
                Report("bridge", $"{methodName} is not a method of the page's interfaces");
                return null;
            }

            var parameters = method.GetParameters();
            var arguments = parameters.Select((p, i) => i == 0 ? Convert(argument, p.ParameterType) : (p.HasDefaultValue ? p.DefaultValue : null)).ToArray();
            object result = null;
            bool done = false;
            var looper = Looper.MainLooper;
            looper.OperationStarted();
            var thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new BridgeSynchronizationContext());
                try
                {
                    result = method.Invoke(target, arguments);
                }
                catch (TargetInvocationException e)
                {
                    Report("bridge", $"{methodName} threw {e.InnerException}");
                }
                finally
                {
                    Volatile.Write(ref done, true);
                    looper.OperationCompleted();
                }
            })
            {
                Name = "JavaBridge",
                IsBackground = true
            };
            thread.Start();
            looper.RunUntil(() => Volatile.Read(ref done), 60000);
            looper.RunUntilIdle();
            var text = result switch
            {
                null => null,
                bool b => b ? "true" : "false",
                _ => result.ToString()
            };
            if (method.ReturnType != typeof(void))
                Report("bridge", $"{methodName} returned {text ?? "null"}");
            return text;
        }

        private static object Convert(string text, Type type)
        {
            if (type == typeof(string))
                return text;
            if (type == typeof(bool))
                return bool.TryParse(text?.Trim(), out var flag) && flag;
            if (type == typeof(int))
                return int.TryParse(text?.Trim(), out var number) ? number : 0;
            if (type == typeof(long))
                return long.TryParse(text?.Trim(), out var big) ? big : 0L;
            return text;
        }

        /// <summary>
        /// The JavaBridge thread's context: async void work started there counts as pending for the
        /// main loop; continuations run on the thread pool, as on Android.
        /// </summary>
        private sealed class BridgeSynchronizationContext : SynchronizationContext
        {
            public override void OperationStarted() => Looper.MainLooper.OperationStarted();

            public override void OperationCompleted() => Looper.MainLooper.OperationCompleted();

            public override void Post(SendOrPostCallback d, object state)
            {
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    try
                    {
                        d(state);
                    }
                    catch (Exception e)
                    {
                        Report("bridge", "unhandled exception: " + e);
                    }
                });
            }

            public override SynchronizationContext CreateCopy() => this;
        }

        /// <summary>Runs the work on the main loop and then the loop until idle.</summary>
        private static void OnMainUntilIdle(Action work)
        {
            Looper.MainLooper.Post(work);
            Looper.MainLooper.RunUntilIdle();
        }

        private static WebView RequireWebView() => WebView ?? throw new InvalidOperationException("The app has no web view.");

        /// <summary>
        /// The page navigates to the URL (a tapped link when userGesture): the web view client's
        /// ShouldOverrideUrlLoading decides, and the web view loads it when that returns false.
        /// </summary>
        public static void TapLink(string url, bool userGesture = true)
        {
            var view = RequireWebView();
            OnMainUntilIdle(() =>
            {
                var request = new WebResourceRequest(url, userGesture);
                if (view.WebViewClient.ShouldOverrideUrlLoading(view, request))
                {
                    Report("web", $"link {url} taken by the app");
                    return;
                }
                Report("web", $"link {url} opens in the web view");
                view.Navigate(url, null, -1, userGesture);
            });
        }

        /// <summary>The page's download link: the web view hands it to its download listener.</summary>
        public static void RequestDownload(string url, string contentDisposition, string mimeType, long length)
        {
            var view = RequireWebView();
            OnMainUntilIdle(() =>
            {
                Report("web", $"download link {url} ({mimeType}, {length} bytes)");
                if (view.DownloadListener == null)
                {
                    Report("web", "no download listener: the link does nothing");
                    return;
                }
                view.DownloadListener.OnDownloadStart(url, view.Settings.UserAgentString, contentDisposition, mimeType, length);
            });
        }

        /// <summary>
        /// The page's file input is tapped: the chrome client's OnShowFileChooser gets it. What the
        /// page receives is reported and kept in ChosenFiles.
        /// </summary>
        public static void ChooseFile(string[] acceptTypes, bool multiple, bool capture)
        {
            var view = RequireWebView();
            OnMainUntilIdle(() =>
            {
                Report("web", $"file input ({string.Join(",", acceptTypes ?? new string[0])}{(multiple ? ", multiple" : "")}{(capture ? ", capture" : "")})");
                var parameters = new ChooserParams(acceptTypes ?? new string[0], multiple, capture);
                if (view.WebChromeClient == null || !view.WebChromeClient.OnShowFileChooser(view, new FilesCallback(), parameters))
                {
                    ChosenFiles = null;
                    Report("web", "no file chooser: the page gets nothing");
                }
            });
        }

        private sealed class ChooserParams : WebChromeClient.FileChooserParams
        {
            private readonly string[] _acceptTypes;

            public ChooserParams(string[] acceptTypes, bool multiple, bool capture)
            {
                _acceptTypes = acceptTypes;
                Mode = multiple ? ChromeFileChooserMode.OpenMultiple : ChromeFileChooserMode.Open;
                IsCaptureEnabled = capture;
            }

            public override ChromeFileChooserMode Mode { get; }

            public override bool IsCaptureEnabled { get; }

            public override string[] GetAcceptTypes() => _acceptTypes;
        }

        private sealed class FilesCallback : Java.Lang.Object, IValueCallback
        {
            public void OnReceiveValue(object value)
            {
                ChosenFiles = value switch
                {
                    null => null,
                    System.Collections.IEnumerable many when !(value is string) => many.Cast<object>().Where(v => v != null).Select(v => v.ToString()).ToArray(),
                    _ => new[] { value.ToString() }
                };
                Report("web", ChosenFiles == null ? "the page's file input gets nothing" : "the page's file input gets " + string.Join(", ", ChosenFiles));
            }
        }

        /// <summary>
        /// The page asks for the device's position: the chrome client's
        /// OnGeolocationPermissionsShowPrompt gets it; the answer is reported and kept in
        /// GeolocationAllowed.
        /// </summary>
        public static void RequestGeolocation(string origin)
        {
            var view = RequireWebView();
            OnMainUntilIdle(() =>
            {
                Report("web", $"{origin} asks for the position (geolocation {(view.Settings.GeolocationEnabled ? "enabled" : "disabled")})");
                if (!view.Settings.GeolocationEnabled)
                {
                    GeolocationAllowed = false;
                    Report("web", $"geolocation for {origin} denied: disabled in the web view");
                    return;
                }
                if (view.WebChromeClient == null)
                {
                    Report("web", "no chrome client: the request goes unanswered");
                    return;
                }
                view.WebChromeClient.OnGeolocationPermissionsShowPrompt(origin, new GeolocationCallback());
            });
        }

        private sealed class GeolocationCallback : Java.Lang.Object, GeolocationPermissions.ICallback
        {
            public void Invoke(string origin, bool allow, bool retain)
            {
                GeolocationAllowed = allow;
                Report("web", $"geolocation for {origin} {(allow ? "allowed" : "denied")}{(retain ? ", remembered" : "")}");
            }
        }

        private static WebChromeClient.ICustomViewCallback _customViewCallback;

        /// <summary>A video in the page goes full screen: the chrome client's OnShowCustomView gets its view.</summary>
        public static void EnterVideoFullscreen()
        {
            var view = RequireWebView();
            OnMainUntilIdle(() =>
            {
                Report("web", "video enters full screen");
                var videoView = new Android.Widget.AbsoluteLayout(view.Context);
                _customViewCallback = new CustomViewCallback();
                view.WebChromeClient?.OnShowCustomView(videoView, _customViewCallback);
            });
        }

        /// <summary>The video leaves full screen: the chrome client's OnHideCustomView.</summary>
        public static void ExitVideoFullscreen()
        {
            var view = RequireWebView();
            OnMainUntilIdle(() =>
            {
                Report("web", "video leaves full screen");
                view.WebChromeClient?.OnHideCustomView();
            });
        }

        private sealed class CustomViewCallback : Java.Lang.Object, WebChromeClient.ICustomViewCallback
        {
        }

        /// <summary>
        /// The web view loads the URL and its certificate is refused (untrusted): the web view
        /// client's OnReceivedSslError decides through the handler whether the page loads.
        /// </summary>
        public static void SslError(string url)
        {
            var view = RequireWebView();
            OnMainUntilIdle(() =>
            {
                var host = System.Uri.TryCreate(url, UriKind.Absolute, out var uri) ? uri.Host : url;
                var certificate = new Android.Net.Http.SslCertificate(host, "Untrusted Test CA", DateTime.UtcNow.Date.AddDays(-30), DateTime.UtcNow.Date.AddDays(60));
                view.NavigateWithSslError(url, new Android.Net.Http.SslError(Android.Net.Http.SslErrorType.Untrusted, certificate, url));
            });
        }
    }
}
