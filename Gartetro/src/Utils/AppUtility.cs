using Gartetro.Core.Interfaces;
using Xamarin.Forms;

namespace Gartetro.Utils
{
    public static class AppUtility
    {
        public static IAppInfo AppInfo => DependencyService.Get<IAppInfo>();

        /// <summary>
        /// Added to the web view's user agent so the web app knows it runs inside this app, e.g.
        /// "Gartetro/2.1 (com.example.app; 40)".
        /// </summary>
        public static string PartialUserAgent => $"Gartetro/{AppInfo.AppVersion} ({AppInfo.AppIdentifier}; {AppInfo.AppBuild})";
    }
}
