/*
 * Handles incoming FCM messages by converting each RemoteMessage into a push message model and
 * routing it one of two ways. If it should be shown, it becomes a local notification; otherwise it
 * is forwarded to app events and the badge is updated. Whether the app is in the background picks
 * the drawer: in the background the Android LocalNotificationUtility is used, and only when push
 * is allowed; in the foreground the shared NotificationUtility is used. A delivery report is sent
 * afterwards when the message carries a callback. Any failure is logged and sent to crash tracking
 * instead of being thrown.
 */
using Android.App;
using Firebase.Messaging;
using Gartetro.Droid.Utils.Converters;
using Microsoft.AppCenter.Crashes;
using Gartetro.Handler;
using Gartetro.Models;
using Gartetro.Models.Enums;
using Gartetro.Utils;
using System;
using Gartetro.Droid.Utils.Extensions;
using Android.Util;

namespace Gartetro.Droid
{
    /// <summary>
    /// Receives FCM data and notification messages for the app, and new tokens through the
    /// registration base, since Firebase hands both to the MESSAGING_EVENT service.
    /// </summary>
    [Service(Exported = true)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class BaseFcmMessagingService : BaseFcmRegistrationService
    {
        private const string TAG = "GARTETRO>>>FCM";
        public static NotificationFeatures NotificationFeatures = NotificationFeatures.All;

        // True only when a user is logged in and has push allowed. Only background notifications
        // check it.
        public static bool PushNotificationsAllowed
        {
            get
            {
                return UserHandler.IsLoggedIn &&
                       UserHandler.AllowPush;
            }
        }

        private Utils.LocalNotificationUtility _localNotificationUtility = new Utils.LocalNotificationUtility();
        public override void OnMessageReceived(RemoteMessage message)
        {
            try
            {
                var pushMessage = PushMessageConverter.Convert(message);

                Log.Debug(TAG, $"Push Message, New Badge Value: {pushMessage.Badge}");
                var applicationInBackground = IsApplicationInTheBackground();

                // A notification is built only when the message is not data-only, has not already
                // been shown, and either the app is in the background or the message asks to show
                // on an open app. Example: a foreground message without ShowOnOpenApp falls to the
                // else branch and goes to app events instead.
                if (!pushMessage.DataOnly && !pushMessage.HasBeenShown &&
                    (applicationInBackground || pushMessage.ShowOnOpenApp))
                {
                    var localPushMessage =
                        new LocalPushNotificationMessageModel(pushMessage.Id, pushMessage.Title, pushMessage.Body)
                        {
                            Badge = pushMessage.Badge,
                            Payload = pushMessage.Payload
                        };

                    if (applicationInBackground)
                    {
                        if (PushNotificationsAllowed)
                        {
                            var androidLocalNotificationUtility = new Utils.LocalNotificationUtility();
                            androidLocalNotificationUtility.SendLocalPush(localPushMessage);
                        }
                    }
                    else
                    {
                        NotificationUtility.SendLocalPush(localPushMessage);
                    }
                }
                else
                {

                    // The null-conditional skips the event when no application instance exists,
                    // but the badge is still set below.
                    GartetroApplication.Current?.ApplicationEvents.PushMessageRecieved(pushMessage);
                    if (pushMessage.Badge != null)
                    {
                        NotificationUtility.SetBadge((int)pushMessage.Badge);
                    }
                }

                if (pushMessage.DeliveryReportCallback != null)
                {
                    // Foreground state is queried again here rather than reusing
                    // applicationInBackground.
                    var isApplicationInForeground = !IsApplicationInTheBackground();

                    NotificationUtility.SendDeliveryReport(pushMessage.DeliveryReportCallback,
                        isApplicationInForeground, null);
                }
            }
            catch (Exception exc)
            {
                TAG.Error(exc);
                Crashes.TrackError(exc);
            }
        }

        // Reads this process's importance. Anything other than Foreground, such as a visible or
        // service importance, counts as background.
        private bool IsApplicationInTheBackground()
        {
            var myBackgroundState = new Android.App.ActivityManager.RunningAppProcessInfo();
            Android.App.ActivityManager.GetMyMemoryState(myBackgroundState);
            return myBackgroundState.Importance != Android.App.Importance.Foreground;
        }

        public override void OnDeletedMessages()
        {
            base.OnDeletedMessages();
        }
    }
}
