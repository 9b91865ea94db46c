// Stand-in for Firebase's FirebaseMessagingService (Firebase.Messaging): the base of the app's
// services that Firebase starts for a message or a new token. The host finds them by their
// [IntentFilter] and calls them on a worker thread (Android.Host.Phone, Host/Phone.Push.cs).
namespace Firebase.Messaging
{
    public class FirebaseMessagingService : Android.App.Service
    {
        /// <summary>A message for the app while it is in the foreground, or a data message.</summary>
        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }

        /// <summary>A new token was issued for this device.</summary>
        public virtual void OnNewToken(string token)
        {
        }

        /// <summary>Firebase dropped messages that waited too long for the device.</summary>
        public virtual void OnDeletedMessages()
        {
        }
    }
}
