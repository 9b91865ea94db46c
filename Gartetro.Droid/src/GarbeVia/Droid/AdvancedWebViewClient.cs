/*
 * Relays the WebView's callbacks for AdvancedWebView, always to the listener before the app's own
 * client, and keeps error state on the view. Each error callback calls SetLastError before anyone
 * is told. The started and finished callbacks then check HasError to keep the listener quiet for
 * the error page. Both receivers are looked up on the view at every call, so either may be null or
 * be swapped at any time.
 */
using Android.Graphics;
using Android.Net.Http;
using Android.Webkit;

namespace GarbeVia.Droid
{
    /// <summary>
    /// The web view client that AdvancedWebView installs: hands page started and finished, errors,
    /// HTTP errors, SSL errors and the navigation decision to the view's listener, then to the app's
    /// own client set through SetWebViewClient (MCustomWebViewClient).
    /// </summary>
    public class AdvancedWebViewClient : WebViewClient
    {
        /// <summary>
        /// Tells the listener's single OnPageError which path fired, so the code it gets can be
        /// read correctly: a WebView error code, an HTTP status, or an SslError primary error.
        /// </summary>
        public enum AdvancedWebViewClientErrorType
        {
            GeneralError,
            HttpError,
            SSLError
        }

        private readonly AdvancedWebView _awv;

        public AdvancedWebViewClient(AdvancedWebView advancedWebView)
        {
            _awv = advancedWebView;
        }

        public override void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
            // A page start right after an error belongs to the error page and is not reported.
            if (!_awv.HasError())
            {
                _awv.MListener?.OnPageStarted(url, favicon);
            }

            // The app's client hears every start, including the start of an error page, unlike the
            // listener.
            _awv.MCustomWebViewClient?.OnPageStarted(view, url, favicon);
        }

        public override void OnPageFinished(WebView view, string url)
        {
            if (!_awv.HasError())
            {
                _awv.MListener?.OnPageFinished(url);
            }

            _awv.MCustomWebViewClient?.OnPageFinished(view, url);
        }

        public override void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error)
        {
            _awv.SetLastError();

            // Android calls this for failed subresources as well as for the main page, so
            // request.Url need not be the page being shown.
            _awv.MListener?.OnPageError(AdvancedWebViewClientErrorType.GeneralError, (int)error.ErrorCode, error.Description, request.Url.ToString(), error);

            _awv.MCustomWebViewClient?.OnReceivedError(view, request, error);
        }

        public override void OnReceivedHttpError(WebView view, IWebResourceRequest request, WebResourceResponse errorResponse)
        {
            _awv.SetLastError();

            _awv.MListener?.OnPageError(AdvancedWebViewClientErrorType.HttpError, errorResponse.StatusCode, errorResponse.ReasonPhrase, request.Url.ToString(), errorResponse);

            _awv.MCustomWebViewClient?.OnReceivedHttpError(view, request, errorResponse);
        }

        public override void OnReceivedSslError(WebView view, SslErrorHandler handler, SslError error)
        {
            _awv.SetLastError();

            _awv.MListener?.OnPageError(AdvancedWebViewClientErrorType.SSLError, (int)error.PrimaryError, error.ToString(), error.Url, error);

            // Exactly one receiver answers the handler. The base WebViewClient cancels the load,
            // so with no app client every SSL error stops the page.
            if (_awv.MCustomWebViewClient != null)
            {
                _awv.MCustomWebViewClient.OnReceivedSslError(view, handler, error);
            }
            else
            {
                base.OnReceivedSslError(view, handler, error);
            }
        }

        public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
        {
            // The listener gets the page currently shown (view.Url) plus the request, whose Url is
            // the target. If it returns true, that wins and the app client is not asked.
            if (_awv.MListener != null && _awv.MListener.ShouldOverrideUrlLoading(view.Url, request))
            {
                return true;
            }

            if (_awv.MCustomWebViewClient != null)
            {
                return _awv.MCustomWebViewClient.ShouldOverrideUrlLoading(view, request);
            }

            // False lets the WebView load the request itself.
            return false;
        }
    }
}
