using System;
using Android.Views;
using Android.Webkit;

namespace GarbeVia.Droid
{
    /// <summary>
    /// The chrome client that AdvancedWebView installs: file inputs go to the view's OpenFileInput,
    /// geolocation prompts to its RequestGeolocation, and a custom view shown or hidden (a video in
    /// full screen) to the EnterFullscreenRequested and ExitFullscreenRequested events.
    /// </summary>
    public class AdvancedWebChromeClient : WebChromeClient
    {
        private readonly AdvancedWebView _awv;

        public event EventHandler<EnterFullScreenRequestedEventArgs> EnterFullscreenRequested;
        public event EventHandler ExitFullscreenRequested;

        public AdvancedWebChromeClient(AdvancedWebView advancedWebView)
        {
            _awv = advancedWebView;
        }

        public override bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams)
        {
            _awv.OpenFileInput(null, filePathCallback, fileChooserParams.Mode == ChromeFileChooserMode.OpenMultiple, fileChooserParams.GetAcceptTypes());

            return true;
        }

        public override void OnGeolocationPermissionsShowPrompt(string origin, GeolocationPermissions.ICallback callback)
        {
            _awv.RequestGeolocation(origin, callback);
        }

        public override void OnShowCustomView(View view, ICustomViewCallback callback)
        {
            EnterFullscreenRequested?.Invoke(this, new EnterFullScreenRequestedEventArgs(view));
        }

        public override void OnHideCustomView()
        {
            ExitFullscreenRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
