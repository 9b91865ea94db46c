// Stand-in for android.webkit.WebViewClient and the request, response and error it is handed
// (WebResourceRequest, WebResourceResponse, WebResourceError, SslErrorHandler). The web view calls
// it on the main loop; the defaults do what Android's do.
using System.Collections.Generic;
using Android.Graphics;
using Android.Host;
using Android.Net.Http;

namespace Android.Webkit
{
    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
        }

        public virtual void OnPageFinished(WebView view, string url)
        {
        }

        public virtual void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error)
        {
        }

        public virtual void OnReceivedHttpError(WebView view, IWebResourceRequest request, WebResourceResponse errorResponse)
        {
        }

        /// <summary>The default refuses the certificate.</summary>
        public virtual void OnReceivedSslError(WebView view, SslErrorHandler handler, SslError error)
        {
            handler.Cancel();
        }

        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
        {
            return ShouldOverrideUrlLoading(view, request.Url.ToString());
        }

        public virtual bool ShouldOverrideUrlLoading(WebView view, string url)
        {
            return false;
        }
    }

    /// <summary>
    /// Only Url and HasGesture here; Android's request also gives the method, headers, and
    /// main-frame and redirect flags.
    /// </summary>
    public interface IWebResourceRequest
    {
        Android.Net.Uri Url { get; }
        bool HasGesture { get; }
    }

    internal sealed class WebResourceRequest : Java.Lang.Object, IWebResourceRequest
    {
        public WebResourceRequest(string url, bool hasGesture)
        {
            Url = Android.Net.Uri.Parse(url);
            HasGesture = hasGesture;
        }

        public Android.Net.Uri Url { get; }
        public bool HasGesture { get; }
    }

    public class WebResourceResponse : Java.Lang.Object
    {
        /// <summary>
        /// Takes no body stream and checks neither the status nor the reason phrase, unlike
        /// Android's, which throws on a 3xx or out-of-range status or an empty phrase.
        /// </summary>
        public WebResourceResponse(string mimeType, string encoding, int statusCode, string reasonPhrase, IDictionary<string, string> responseHeaders)
        {
            MimeType = mimeType;
            Encoding = encoding;
            StatusCode = statusCode;
            ReasonPhrase = reasonPhrase;
            ResponseHeaders = responseHeaders;
        }

        public string MimeType { get; }
        public string Encoding { get; }
        public int StatusCode { get; }
        public string ReasonPhrase { get; }
        public IDictionary<string, string> ResponseHeaders { get; }
    }

    public class WebResourceError : Java.Lang.Object
    {
        internal WebResourceError(ClientError errorCode, string description)
        {
            ErrorCode = errorCode;
            Description = description;
        }

        public ClientError ErrorCode { get; }

        public string Description { get; }

        public override string ToString() => $"{Description} ({(int)ErrorCode})";
    }

    /// <summary>WebViewClient.ERROR_* codes.</summary>
    public enum ClientError
    {
        Unknown = -1,
        HostLookup = -2,
        Connect = -6,
        Timeout = -8,
        UnsupportedScheme = -10,
        BadUrl = -12
    }

    /// <summary>The answer to a certificate error: go on loading, or not.</summary>
    public class SslErrorHandler : Java.Lang.Object
    {
        private readonly System.Action<bool> _answer;
        private bool _answered;

        internal SslErrorHandler(System.Action<bool> answer)
        {
            _answer = answer;
        }

        /// <summary>
        /// Android's handler also offers Proceed; this one can only cancel.
        /// </summary>
        public virtual void Cancel() => Answer(false);

        private void Answer(bool proceed)
        {
            if (_answered)
                return;
            _answered = true;
            _answer(proceed);
        }
    }
}
