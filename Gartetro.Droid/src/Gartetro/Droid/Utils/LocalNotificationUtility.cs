/*
 * Shows local notifications and updates the launcher badge on Android. SendLocalPush packs the
 * title, body and payload into the app's launch intent and wraps it in a PendingIntent. It then
 * posts a high-priority notification on the local_notification channel and sets the badge when one
 * is given. Badge updates go through a provider from a BadgeProviderFactory that is created lazily
 * and shared process-wide.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;

using Android.Util;
using Microsoft.AppCenter.Crashes;
using Plugin.CurrentActivity;
using Gartetro.Droid.Utils.BadgeProvider;
using Gartetro.Models;
using Gartetro.Utils;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(Gartetro.Droid.Utils.LocalNotificationUtility))]

namespace Gartetro.Droid.Utils
{
    public class LocalNotificationUtility : ILocalNotificationUtility
    {
        private const string TAG = "GARTETRO>>>LocalNotificationUtility";
        public void SendLocalPush(LocalPushNotificationMessageModel message)
        {
            //NOTE: Need a randomised request for multiple PendingIntents
            var pendingRequest = _random.Next(900000, Int32.MaxValue);

            Log.Debug("GARTETRO", $"NotificationModel: {message}");
            var context = global::Android.App.Application.Context;

            var extras = new Bundle();

            // A fresh Guid marks each delivery. Payload entries are written after title and body,
            // so a payload key with either name replaces them in the extras.
            extras.PutString("local_notification_id", Guid.NewGuid().ToString());
            extras.PutString("title", message.Title);
            extras.PutString("body", message.Body);

            foreach (var keyValue in message.Payload)
            {
                extras.PutString(keyValue.Key, keyValue.Value);
            }

            // The package's launch intent makes a tap open the app's entry activity. SingleTop
            // with ClearTop brings an existing instance to the front and hands it the extras
            // rather than stacking a new one.
            var intent = global::Android.App.Application.Context.PackageManager.GetLaunchIntentForPackage(global::Android.App.Application.Context.PackageName);

            // 2. Set action
            intent.SetAction(Intent.ActionMain);

            // 3. bring the activity to the front
            intent.SetFlags(ActivityFlags.SingleTop | ActivityFlags.ClearTop);

            // 4. Pass bundle
            intent.PutExtras(extras);

            // Android 12 and later require a mutability flag, here Immutable. UpdateCurrent swaps
            // in the new extras when a matching PendingIntent with the same request code already
            // exists.
            var pendingIntent = PendingIntent.GetActivity(
                                 context,
                                 pendingRequest,
                                 intent,
                                 PendingIntentFlags.Immutable |
                                 PendingIntentFlags.UpdateCurrent);


            // The small icon is looked up by name at run time, and GetIdentifier returns 0 when no
            // ic_notification drawable exists.
            var iconId = context.Resources.GetIdentifier("ic_notification", "drawable", context.PackageName);
            var builder = new NotificationCompat.Builder(context, CHANNEL_ID)
                                    .SetAutoCancel(true)
                                    .SetContentIntent(pendingIntent)
                                    .SetContentTitle(message.Title)
                                    .SetContentText(message.Body)
                                    .SetStyle(new NotificationCompat.BigTextStyle().BigText(message.Body)
                                    .SetBigContentTitle(message.Title))
                                    .SetSmallIcon(iconId)
                                    .SetDefaults((int)NotificationDefaults.All)
                                    .SetPriority(NotificationCompat.PriorityHigh);

            builder.SetFullScreenIntent(null, true);

            // The badge count is shown on the notification itself and is also pushed to the
            // launcher below.
            if (message.Badge != null)
            {
                builder = builder.SetNumber((int)message.Badge);
            }

            var notificationManager = NotificationManagerCompat.From(context);
            notificationManager.Notify(pendingRequest, builder.Build());

            if (message.Badge != null)
            {
                SetBadge((int)message.Badge);
            }
        }

        public static readonly string CHANNEL_ID = "local_notification";
        public static readonly string CHANNEL_NAME = "LocalNotification";
        public static readonly string CHANNEL_DESCRIPTION = "Channel used for local notifications";

        /// <summary>
        /// Creates the high-importance channel that SendLocalPush uses. It must run before the
        /// first notification on API 26+, does nothing on older versions, and is safe to repeat.
        /// The activity cast throws if the current activity is not GartetroMainActivity.
        /// </summary>
        public static void InitLocalNotificationChannel()
        {
            // The cast runs before the version check, so it applies on every API level.
            var activity = (GartetroMainActivity)CrossCurrentActivity.Current.Activity;

            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                return;
            }

            var channel = new NotificationChannel(CHANNEL_ID, CHANNEL_NAME, NotificationImportance.High)
            {
                Description = CHANNEL_DESCRIPTION
            };

            channel.EnableVibration(true);

            var notificationManager = (NotificationManager)activity.ApplicationContext.GetSystemService(global::Android.Content.Context.NotificationService);
            notificationManager.CreateNotificationChannel(channel);
        }

        public void ClearBadge()
        {
            SetBadge(0);
        }

        public void SetBadge(int badgeNumber)
        {
            // The factory is created on first use and kept in a static field shared by all
            // instances.
            if(_badgeProviderFactory == null)
                _badgeProviderFactory = new BadgeProviderFactory(Android.App.Application.Context);
            
            // Only errors from the provider's SetBadge are caught and reported. A failure inside
            // GetBadgeProvider reaches the caller.
            var badgeProvider = _badgeProviderFactory.GetBadgeProvider();
            try
            {
                badgeProvider.SetBadge(badgeNumber);
            }
            catch (Exception exc)
            {
                Log.Debug(TAG, $"Failed to set badge: {exc.Message}");
                Crashes.TrackError(exc);
            }
        }

        static Random _random = new Random();
        static BadgeProviderFactory _badgeProviderFactory;
    }
}
