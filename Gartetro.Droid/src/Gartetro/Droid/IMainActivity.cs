using GarbeVia.Droid;

namespace Gartetro.Droid
{
    /// <summary>
    /// The app's launcher activity as the shared Android code uses it: the icons of the app and its
    /// notifications, and the native web view it hosts.
    /// </summary>
    public interface IMainActivity
    {
        int GetNotificationIconId();

        int GetLauncherIconId();

        void RegisterWebView(AdvancedWebView advancedWebView);
    }
}
