// Stand-in for AndroidX Core's NotificationManagerCompat (AndroidX.Core.App): posts notifications
// through the device's NotificationManager.
using Android.App;
using Android.Content;

namespace AndroidX.Core.App
{
    public class NotificationManagerCompat : Java.Lang.Object
    {
        private readonly NotificationManager _notificationManager;

        private NotificationManagerCompat(Context context)
        {
            _notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);
        }

        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat(context);

        public void Notify(int id, Notification notification)
        {
            _notificationManager.Notify(id, notification);
        }
    }
}
