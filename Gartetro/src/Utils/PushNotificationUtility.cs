/*
 * Sets or clears the app icon badge through Plugin.Badge. Local notifications go to a platform
 * service resolved through DependencyService, but only while the user is logged in and allows
 * push.
 */
using Plugin.Badge;
using Gartetro.Handler;
using Gartetro.Models;
using Xamarin.Forms;

namespace Gartetro.Utils
{
    public static class PushNotificationUtility
    {
        public static bool PushNotificationsAllowed => (UserHandler.IsLoggedIn && UserHandler.AllowPush);

        public static void SetBadge(int badge)
        {
            // Any count of zero or below, such as 0 or -3, clears the badge instead of setting it.
            if (badge > 0)
            {
                CrossBadge.Current.SetBadge(badge);
            }
            else
            {
                CrossBadge.Current.ClearBadge();
            }
        }

        public static void SendLocalPush(LocalPushNotificationMessageModel message)
        {
            if (!PushNotificationsAllowed)
                return;

            DependencyService.Get<ILocalNotificationUtility>().SendLocalPush(message);
        }
    }
}
