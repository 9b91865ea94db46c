// Firebase Cloud Messaging and Play services on the device: the push token that Firebase keeps for
// the app, the messages the app's server sends through Firebase, and whether Play services work.
// The host plays the server and Firebase: DeliverPushMessage and RefreshPushToken hand a message or
// a new token to the app's Firebase services, found by their [IntentFilter] as Android does, and
// called on a worker thread as Firebase calls them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Firebase.Messaging;

namespace Android.Host
{
    public static partial class Phone
    {
        private const string MessagingEventAction = "com.google.firebase.MESSAGING_EVENT";
        private const string FirebaseChannelId = "fcm_fallback_notification_channel";

        private static readonly object _pushLock = new object();
        private static string _pushToken;
        private static int _pushMessageCount;

        /// <summary>
        /// What GoogleApiAvailability.IsGooglePlayServicesAvailable answers (a ConnectionResult code,
        /// 0 Success, e.g. 1 ServiceMissing, 2 ServiceVersionUpdateRequired). Without working Play
        /// services Firebase gives no token.
        /// </summary>
        public static int GooglePlayServicesStatus { get; set; } = Android.Gms.Common.ConnectionResult.Success;

        /// <summary>The app's current Firebase token, or null when none is issued.</summary>
        public static string PushToken
        {
            get
            {
                lock (_pushLock)
                {
                    return _pushToken;
                }
            }
        }

        /// <summary>
        /// The app's server sends a message through Firebase. With a title or body it is a
        /// notification message: while the app is in the background Firebase shows it itself
        /// (tapping it opens the app with the data and google.message_id as extras) and the app's
        /// service is not called. Otherwise, and for data messages (no title, no body), the app's
        /// messaging service gets OnMessageReceived. Returns the message id.
        /// </summary>
        public static string DeliverPushMessage(IDictionary<string, string> data, string title = null, string body = null)
        {
            var messageId = $"0:{Interlocked.Increment(ref _pushMessageCount)}";
            var notification = title != null || body != null ? new RemoteMessage.Notification(title, body) : null;
            var message = new RemoteMessage(messageId, "firebase", data, notification);
            Report("push", $"message {messageId} received: {(notification != null ? $"notification \"{title}\" \"{body}\", " : "")}data {{{string.Join(", ", message.Data.Select(pair => $"{pair.Key}={pair.Value}"))}}}");

            RunOnMain(EnsureProcess);
            if (notification != null && !IsAppInForeground)
                RunOnMain(() => ShowFirebaseNotification(message));
            else
                RunFirebaseService(MessagingEventAction, service => service.OnMessageReceived(message));
            RunUntilIdle();
            return messageId;
        }

        /// <summary>
        /// Firebase replaces the app's token (as when it is rotated or the app's data is restored):
        /// a new one is issued and handed to the app's messaging service (OnNewToken). Returns it.
        /// </summary>
        public static string RefreshPushToken()
        {
            string token;
            lock (_pushLock)
            {
                _pushToken = NewPushToken();
                token = _pushToken;
            }
            Report("push", $"token refreshed: {token}");
            RunOnMain(EnsureProcess);
            RunFirebaseService(MessagingEventAction, service => service.OnNewToken(token));
            RunUntilIdle();
            return token;
        }

        /// <summary>FirebaseMessaging.GetToken: the current token, or a new one when there is none.</summary>
        internal static string GetOrIssuePushToken()
        {
            lock (_pushLock)
            {
                if (_pushToken != null)
                    return _pushToken;
                _pushToken = NewPushToken();
                Report("push", $"token issued: {_pushToken}");
                return _pushToken;
            }
        }

        /// <summary>FirebaseMessaging.DeleteToken.</summary>
        internal static void DeletePushToken()
        {
            lock (_pushLock)
            {
                if (_pushToken == null)
                    return;
                _pushToken = null;
            }
            Report("push", "token deleted");
        }

        /// <summary>A new phone: no token, working Play services.</summary>
        internal static void ResetPush()
        {
            lock (_pushLock)
            {
                _pushToken = null;
            }
            _pushMessageCount = 0;
            GooglePlayServicesStatus = Android.Gms.Common.ConnectionResult.Success;
        }

        private static string NewPushToken() => $"fcm:{Guid.NewGuid():N}";

        // What Firebase shows for a notification message while the app is in the background.
        private static void ShowFirebaseNotification(RemoteMessage message)
        {
            var context = Android.App.Application.Context;
            var intent = context.PackageManager.GetLaunchIntentForPackage(context.PackageName);
            foreach (var pair in message.Data)
                intent.PutExtra(pair.Key, pair.Value);
            intent.PutExtra("google.message_id", message.MessageId);
            intent.PutExtra("from", message.From);
            intent.AddFlags(Android.Content.ActivityFlags.NewTask);

            // Firebase's own channel, and the app's icon as the small icon.
            var notificationManager = (Android.App.NotificationManager)context.GetSystemService(Android.Content.Context.NotificationService);
            notificationManager.CreateNotificationChannel(new Android.App.NotificationChannel(FirebaseChannelId, "Miscellaneous", Android.App.NotificationImportance.Default));
            var iconId = context.Resources.GetIdentifier("ic_launcher", "mipmap", context.PackageName);

            var id = Interlocked.Increment(ref _pushMessageCount);
            var pendingIntent = Android.App.PendingIntent.GetActivity(context, id, intent, Android.App.PendingIntentFlags.Immutable | Android.App.PendingIntentFlags.OneShot);
            var builder = new AndroidX.Core.App.NotificationCompat.Builder(context, FirebaseChannelId)
                .SetAutoCancel(true)
                .SetSmallIcon(iconId)
                .SetContentIntent(pendingIntent)
                .SetContentTitle(message.GetNotification().Title)
                .SetContentText(message.GetNotification().Body);
            Report("push", $"message {message.MessageId} shown by Firebase");
            AndroidX.Core.App.NotificationManagerCompat.From(context).Notify(id, builder.Build());
        }

        /// <summary>
        /// Creates the app's Firebase service for the action (the most derived class of the app's
        /// assemblies with that [IntentFilter]) and calls it on a worker thread; the main loop
        /// counts the call as pending until it returns.
        /// </summary>
        private static void RunFirebaseService(string action, Action<FirebaseMessagingService> call)
        {
            var type = FindFirebaseService(action);
            if (type == null)
            {
                Report("push", $"no service for {action}");
                return;
            }
            Report("push", $"{type.Name} started for {action}");
            Android.OS.Looper.MainLooper.OperationStarted();
            var thread = new Thread(() =>
            {
                try
                {
                    var service = (FirebaseMessagingService)Activator.CreateInstance(type);
                    service.OnCreate();
                    call(service);
                    service.OnDestroy();
                }
                catch (Exception exception)
                {
                    Report("push", $"{type.Name} failed: {exception.GetType().Name}: {exception.Message}");
                }
                finally
                {
                    Android.OS.Looper.MainLooper.OperationCompleted();
                }
            })
            {
                Name = "Firebase-Messaging-Intent-Handle",
                IsBackground = true
            };
            thread.Start();
        }

        private static Type FindFirebaseService(string action)
        {
            var candidates = AppAssemblies
                .SelectMany(assembly => assembly.GetTypes())
                .Where(type => typeof(FirebaseMessagingService).IsAssignableFrom(type) && !type.IsAbstract)
                .Where(type => type.GetCustomAttributes(typeof(Android.App.IntentFilterAttribute), false)
                    .Cast<Android.App.IntentFilterAttribute>()
                    .Any(filter => filter.Actions != null && filter.Actions.Contains(action)))
                .ToList();
            return candidates.FirstOrDefault(type => !candidates.Any(other => other != type && type.IsAssignableFrom(other)));
        }
    }
}
