// The device's notification shade: notifications the app posted (Phone.Notifications), their
// channels, and the person's tap on one, which sends its content PendingIntent (an activity
// intent: a new intent for the running activity, or a launch).
using System.Collections.Generic;
using System.Linq;
using Android.App;

namespace Android.Host
{
    public static partial class Phone
    {
        /// <summary>Notifications showing now, oldest first.</summary>
        public static List<PostedNotification> Notifications { get; } = new List<PostedNotification>();

        public static Dictionary<string, NotificationChannel> NotificationChannels { get; } = new Dictionary<string, NotificationChannel>();

        internal static void PostNotification(string tag, int id, Notification notification)
        {
            if (notification.Icon == 0)
                throw new Java.Lang.IllegalArgumentException($"Invalid notification (no valid small icon): Notification(channel={notification.ChannelId})");
            // The channel rule here follows the device's SdkInt alone; on Android it applies only
            // to an app that targets API 26 or higher, and an app targeting a lower level still
            // posts without a channel.
            if (SdkInt >= 26)
            {
                bool hasChannel;
                lock (NotificationChannels)
                {
                    hasChannel = notification.ChannelId != null && NotificationChannels.ContainsKey(notification.ChannelId);
                }
                if (!hasChannel)
                {
                    Report("notification", $"not posted {id}: no channel \"{notification.ChannelId}\"");
                    return;
                }
            }
            if (SdkInt >= 33 && !IsPermissionGranted(Android.Manifest.Permission.PostNotifications))
            {
                Report("notification", $"not shown {id}: POST_NOTIFICATIONS not granted");
                return;
            }
            var posted = new PostedNotification(tag, id, notification);
            lock (Notifications)
            {
                Notifications.RemoveAll(n => n.Tag == tag && n.Id == id);
                Notifications.Add(posted);
            }
            Report("notification", $"posted {posted}");
        }

        internal static void CancelNotification(string tag, int id)
        {
            int removed;
            lock (Notifications)
            {
                removed = Notifications.RemoveAll(n => n.Tag == tag && n.Id == id);
            }
            if (removed > 0)
                Report("notification", $"cancelled {id}");
        }

        /// <summary>The person taps the notification (the newest with the id, or the newest one).</summary>
        public static void TapNotification(int? id = null)
        {
            PostedNotification posted;
            lock (Notifications)
            {
                posted = Notifications.LastOrDefault(n => id == null || n.Id == id) ?? throw new System.InvalidOperationException($"No notification {id}");
            }
            Report("notification", $"tapped {posted.Id}");
            if (posted.Notification.Flags.HasFlag(NotificationFlags.AutoCancel))
                CancelNotification(posted.Tag, posted.Id);
            if (posted.Notification.ContentIntent != null)
                SendPendingIntent(posted.Notification.ContentIntent);
        }

        internal static void SendPendingIntent(PendingIntent pendingIntent)
        {
            var intent = new Android.Content.Intent(pendingIntent.Intent);
            intent.AddFlags(Android.Content.ActivityFlags.NewTask);
            RunOnMain(() => StartFromSystem(intent));
        }

        private static void ResetNotifications()
        {
            lock (Notifications)
            {
                Notifications.Clear();
            }
            lock (NotificationChannels)
            {
                NotificationChannels.Clear();
            }
            Badge = 0;
        }
    }
}
