/*
 * Routes badge and local notification calls to the platform ILocalNotificationUtility, which is
 * fetched from DependencyService on every call. Delivery reports are posted over HTTP. Local
 * pushes are sent only when a user is logged in and has allowed push.
 */
using Microsoft.AppCenter.Crashes;
using Gartetro.Handler;
using Gartetro.Models;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Gartetro.Utils
{
    public static class NotificationUtility
    {
        public static bool PushNotificationsAllowed => UserHandler.IsLoggedIn && UserHandler.AllowPush;

        /// <summary>
        /// Any count of zero or below clears the badge instead of setting it.
        /// </summary>
        public static void SetBadge(int badge)
        {
            if(badge > 0)
            {
                GetLocalNotificationUtility().SetBadge(badge);
            }
            else
            {
                GetLocalNotificationUtility().ClearBadge();
            }
        }
        public static void SendLocalPush(LocalPushNotificationMessageModel message)
        {
            
            if(PushNotificationsAllowed)
            {
                GetLocalNotificationUtility().SendLocalPush(message);
            }
        }
        /// <summary>
        /// In fire-and-forget mode the post runs on the thread pool and the method returns
        /// immediately. Failures are then reported by a continuation that runs only on fault.
        /// Otherwise the post is synchronous, and its exceptions reach the catch below.
        /// </summary>
        public static void SendDeliveryReport(Uri uri, bool fireAndForget = true, HttpUtilityRequest request = null)
        {
            try
            {
                if (fireAndForget)
                {
                    Task.Run(async () =>
                        await HttpUtility.PostAsJsonAsync<string>(uri, request, null)
                    ).ContinueWith(task => Crashes.TrackError(task.Exception), TaskContinuationOptions.OnlyOnFaulted);
                }
                else
                {
                    HttpUtility.PostAsJson<string>(uri, request, null);
                }
            } 
            catch(Exception ex)
            {
                Console.WriteLine(ex);
                Crashes.TrackError(ex);
            }
        }

        static ILocalNotificationUtility GetLocalNotificationUtility() => DependencyService.Get<ILocalNotificationUtility>();
    }
}
