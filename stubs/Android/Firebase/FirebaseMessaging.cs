// Stand-in for Firebase Cloud Messaging's client (Firebase.Messaging.FirebaseMessaging). The token
// is kept by the device (Android.Host.Phone.PushToken): GetToken hands back the current one, or
// has one issued when there is none; DeleteToken drops it, so the next GetToken issues a new one.
// Both answer later, on a worker thread, as Play services tasks do.
using System;

namespace Firebase.Messaging
{
    public class FirebaseMessaging : Java.Lang.Object
    {
        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        /// <summary>
        /// The token as a Java string. Fails with SERVICE_NOT_AVAILABLE when the device has no
        /// working Play services.
        /// </summary>
        public Android.Gms.Tasks.Task GetToken()
        {
            if (Android.Host.Phone.GooglePlayServicesStatus != Android.Gms.Common.ConnectionResult.Success)
            {
                return Android.Gms.Tasks.Task.Run(() => throw new Java.IO.IOException("SERVICE_NOT_AVAILABLE"));
            }
            var token = Android.Host.Phone.GetOrIssuePushToken();
            return Android.Gms.Tasks.Task.Run(() => new TokenString(token));
        }

        public Android.Gms.Tasks.Task DeleteToken()
        {
            Android.Host.Phone.DeletePushToken();
            return Android.Gms.Tasks.Task.Run(() => null);
        }

        /// <summary>A java.lang.String result: its text is the token.</summary>
        private sealed class TokenString : Java.Lang.Object
        {
            private readonly string _value;

            public TokenString(string value)
            {
                _value = value;
            }

            public override string ToString() => _value;
        }
    }
}
