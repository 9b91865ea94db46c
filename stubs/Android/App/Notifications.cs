// Stand-in for android.app.Notification, NotificationChannel, NotificationManager and
// PendingIntent: notifications posted by the app are kept in Android.Host.Phone.Notifications and
// reported (area "notification"); the person can tap one (Phone.TapNotification), which sends its
// content PendingIntent.
using Android.Content;
using Android.Host;
using Android.OS;

namespace Android.App
{
    public class Notification : Java.Lang.Object
    {
        public const string ExtraTitle = "android.title";
        public const string ExtraText = "android.text";
        public const string ExtraBigText = "android.bigText";

        public Notification()
        {
        }

        public string ChannelId { get; set; }

        /// <summary>The small icon's resource id; 0 is no icon, which Android rejects.</summary>
        public int Icon { get; set; }

        public Bundle Extras { get; set; } = new Bundle();

        public int Number { get; set; }

        public PendingIntent ContentIntent { get; set; }

        public PendingIntent FullScreenIntent { get; set; }

        public NotificationFlags Flags { get; set; }

        public NotificationDefaults Defaults { get; set; }

        public int Priority { get; set; }

        public string Title => Extras?.GetString(ExtraTitle);

        public string Text => Extras?.GetString(ExtraText);
    }

    [System.Flags]
    public enum NotificationFlags
    {
        AutoCancel = 0x10,
        HighPriority = 0x80
    }

    [System.Flags]
    public enum NotificationDefaults
    {
        All = -1
    }

    public enum NotificationImportance
    {
        None = 0,
        Default = 3,
        High = 4
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }

        public string Name { get; }

        public NotificationImportance Importance { get; }

        public string Description { get; set; }

        public bool ShouldVibrate { get; private set; }

        public void EnableVibration(bool vibration)
        {
            ShouldVibrate = vibration;
        }
    }

    /// <summary>A notification the device shows, with the id the app posted it under.</summary>
    public sealed class PostedNotification
    {
        internal PostedNotification(string tag, int id, Notification notification)
        {
            Tag = tag;
            Id = id;
            Notification = notification;
        }

        public string Tag { get; }

        public int Id { get; }

        public Notification Notification { get; }

        public override string ToString() => $"{Id} [{Notification.ChannelId}] \"{Notification.Title}\" \"{Notification.Text}\"{(Notification.Number != 0 ? " number " + Notification.Number : "")}{(Notification.ContentIntent != null ? " -> " + Notification.ContentIntent.Intent : "")}";
    }

    public class NotificationManager : Java.Lang.Object
    {
        internal NotificationManager()
        {
        }

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (Phone.NotificationChannels)
            {
                var isNew = !Phone.NotificationChannels.ContainsKey(channel.Id);
                Phone.NotificationChannels[channel.Id] = channel;
                if (isNew)
                    Phone.Report("notification", $"channel {channel.Id} \"{channel.Name}\" ({channel.Importance})");
            }
        }

        public void Notify(int id, Notification notification) => Notify(null, id, notification);

        public void Notify(string tag, int id, Notification notification) => Phone.PostNotification(tag, id, notification);
    }

    /// <summary>An intent the device sends for the app later (here: starting an activity).</summary>
    public sealed class PendingIntent : Java.Lang.Object
    {
        private PendingIntent(int requestCode, Intent intent, PendingIntentFlags flags)
        {
            RequestCode = requestCode;
            Intent = intent;
            Flags = flags;
        }

        public int RequestCode { get; }

        public Intent Intent { get; }

        public PendingIntentFlags Flags { get; }

        /// <summary>From API 31 a PendingIntent must say whether it is mutable, as on Android.</summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            if (Phone.SdkInt >= 31 && (flags & (PendingIntentFlags.Immutable | PendingIntentFlags.Mutable)) == 0)
                throw new Java.Lang.IllegalArgumentException($"{context.PackageName}: Targeting S+ (version 31 and above) requires that one of FLAG_IMMUTABLE or FLAG_MUTABLE be specified when creating a PendingIntent.");
            // Each call here makes a new PendingIntent that only stores the flags. Android returns
            // the existing PendingIntent for an equal intent and request code, and applies
            // UpdateCurrent or OneShot to it.
            return new PendingIntent(requestCode, new Intent(intent), flags);
        }
    }

    [System.Flags]
    public enum PendingIntentFlags
    {
        Mutable = 0x2000000,
        Immutable = 0x4000000,
        OneShot = 0x40000000,
        UpdateCurrent = 0x8000000
    }
}
