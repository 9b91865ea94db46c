// Stand-in for android.webkit.WebChromeClient (file chooser, geolocation prompt, full-screen custom
// view), GeolocationPermissions.ICallback and its FileChooserParams. The host plays the page that
// asks (Android.Host.Phone.ChooseFile, RequestGeolocation, EnterVideoFullscreen, ...).
using Android.Views;

namespace Android.Webkit
{
    public class WebChromeClient : Java.Lang.Object
    {
        /// <summary>The default shows no chooser (false): the page gets nothing.</summary>
        public virtual bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams)
        {
            return false;
        }

        /// <summary>The default leaves the page without an answer.</summary>
        public virtual void OnGeolocationPermissionsShowPrompt(string origin, GeolocationPermissions.ICallback callback)
        {
        }

        public virtual void OnShowCustomView(View view, ICustomViewCallback callback)
        {
        }

        public virtual void OnHideCustomView()
        {
        }

        public interface ICustomViewCallback
        {
        }

        public abstract class FileChooserParams : Java.Lang.Object
        {
            public abstract ChromeFileChooserMode Mode { get; }

            public abstract bool IsCaptureEnabled { get; }

            public abstract string[] GetAcceptTypes();
        }
    }

    public enum ChromeFileChooserMode
    {
        Open = 0,
        OpenMultiple = 1
    }

    public class GeolocationPermissions : Java.Lang.Object
    {
        public interface ICallback
        {
            void Invoke(string origin, bool allow, bool retain);
        }
    }
}
