/*
 * Bridges the Android WebView's download callback to the owning AdvancedWebView's listener. It
 * first works out a file name from the URL, the Content-Disposition value and the MIME type.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Webkit;

namespace GarbeVia.Droid
{
    public class AdvancedWebViewDownloadListener : Java.Lang.Object, IDownloadListener
    {
        private AdvancedWebView _awv;

        public AdvancedWebViewDownloadListener(AdvancedWebView advancedWebView)
        {
            _awv = advancedWebView;
        }

        public void OnDownloadStart(string url, string userAgent, string contentDisposition, string mimetype, long contentLength)
        {
            string fileName = URLUtil.GuessFileName(url, contentDisposition, mimetype);

            // If no listener is set, the download request is dropped without any action.
            if (_awv.MListener != null)
            {
                _awv.MListener?.OnDownloadRequested(url, fileName, mimetype, contentLength, contentDisposition, userAgent);
            }
        }
    }
}
