using System;

using Microsoft.AppCenter.Crashes;
using Android.App;
using Firebase.Messaging;
using Android.Util;

namespace Gartetro.Droid
{
    [Service(Exported = true)]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class BaseFcmRegistrationService : FirebaseMessagingService
    {
        private const string TAG = "GARTETRO>>>FCM";

        // Forwards each refreshed token to app events. It assumes GartetroApplication.Current is
        // set; if not, the resulting exception is only reported.
        public override void OnNewToken(string token)
        {
            try
            {
                Log.Debug(TAG, "Refreshed token: " + token);
                GartetroApplication.Current.ApplicationEvents.PushTokenRefreshed(token);
                SendRegistrationToServer(token);
            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
            }
        }

        void SendRegistrationToServer(string token)
        {
        }
    }
}
