using System;
using System.Collections.Generic;
using Android.OS;
using Firebase.Messaging;
using Gartetro.Models;

namespace Gartetro.Droid.Utils.Converters
{
    /// <summary>
    /// Turns a Firebase message, or the extras of a tapped notification, into the shared
    /// PushNotificationMessageModel. The server's data keys are the model's names in camel case
    /// (id, title, body, badge, showOnOpenApp, deliveryReportCallback,
    /// clickDeliveryReportCallback). Every data entry but title and body is the payload, so it
    /// travels in the extras of the notification that LocalNotificationUtility shows and comes back
    /// when that notification is tapped.
    /// </summary>
    public static class PushMessageConverter
    {
        // Extras that LocalNotificationUtility puts on its notifications, besides the payload.
        private const string LocalNotificationIdKey = "local_notification_id";
        private const string TitleKey = "title";
        private const string BodyKey = "body";

        private const string IdKey = "id";
        private const string BadgeKey = "badge";
        private const string ShowOnOpenAppKey = "showOnOpenApp";
        private const string DeliveryReportCallbackKey = "deliveryReportCallback";
        private const string ClickDeliveryReportCallbackKey = "clickDeliveryReportCallback";

        // Extras of a notification that Firebase showed itself (a notification message that came
        // while the app was in the background).
        private const string FirebaseMessageIdKey = "google.message_id";

        /// <summary>
        /// True for the extras of a tapped notification: one that LocalNotificationUtility or
        /// Firebase showed.
        /// </summary>
        public static bool IsPushNotification(Bundle extras)
        {
            return extras != null &&
                   (extras.ContainsKey(LocalNotificationIdKey) || extras.ContainsKey(FirebaseMessageIdKey));
        }

        public static PushNotificationMessageModel Convert(Bundle extras)
        {
            var data = new Dictionary<string, string>();
            foreach (var key in extras.KeySet())
            {
                if (key != LocalNotificationIdKey && !IsFirebaseKey(key))
                {
                    data[key] = extras.GetString(key);
                }
            }

            var id = extras.GetString(LocalNotificationIdKey) ?? extras.GetString(FirebaseMessageIdKey);

            return Convert(id, data, null, null);
        }

        public static PushNotificationMessageModel Convert(RemoteMessage message)
        {
            var notification = message.GetNotification();

            return Convert(message.MessageId, message.Data, notification?.Title, notification?.Body);
        }

        // The server's id wins over the one of the delivery, so a message keeps its id when it
        // comes back from a tapped notification.
        private static PushNotificationMessageModel Convert(string deliveryId, IDictionary<string, string> data, string title, string body)
        {
            title = title ?? GetValue(data, TitleKey);
            body = body ?? GetValue(data, BodyKey);

            var payload = new Dictionary<string, string>();
            foreach (var entry in data)
            {
                if (entry.Key != TitleKey && entry.Key != BodyKey)
                {
                    payload[entry.Key] = entry.Value;
                }
            }

            return new PushNotificationMessageModel
            {
                Id = GetValue(data, IdKey) ?? deliveryId,
                Title = title,
                Body = body,
                Badge = GetValue(data, BadgeKey) is string badge ? int.Parse(badge) : (int?)null,
                Payload = payload,
                DataOnly = string.IsNullOrEmpty(title) && string.IsNullOrEmpty(body),
                ShowOnOpenApp = bool.TryParse(GetValue(data, ShowOnOpenAppKey), out var showOnOpenApp) && showOnOpenApp,
                DeliveryReportCallback = GetUri(data, DeliveryReportCallbackKey),
                ClickDeliveryReportCallback = GetUri(data, ClickDeliveryReportCallbackKey)
            };
        }

        private static string GetValue(IDictionary<string, string> data, string key)
        {
            return data.TryGetValue(key, out var value) ? value : null;
        }

        private static Uri GetUri(IDictionary<string, string> data, string key)
        {
            return Uri.TryCreate(GetValue(data, key), UriKind.Absolute, out var uri) ? uri : null;
        }

        // Firebase's own extras: google.*, gcm.*, from and collapse_key.
        private static bool IsFirebaseKey(string key)
        {
            return key.StartsWith("google.", StringComparison.Ordinal) ||
                   key.StartsWith("gcm.", StringComparison.Ordinal) ||
                   key == "from" ||
                   key == "collapse_key";
        }
    }
}
