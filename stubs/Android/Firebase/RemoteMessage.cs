// Stand-in for Firebase's RemoteMessage (Firebase.Messaging): one message sent to the device by
// the app's server through Firebase, with its data and, for a notification message, the title and
// body to show. Made by the host (Android.Host.Phone.DeliverPushMessage).
using System.Collections.Generic;

namespace Firebase.Messaging
{
    public class RemoteMessage : Java.Lang.Object
    {
        private readonly Notification _notification;

        internal RemoteMessage(string messageId, string from, IDictionary<string, string> data, Notification notification)
        {
            MessageId = messageId;
            From = from;
            Data = new Dictionary<string, string>(data ?? new Dictionary<string, string>());
            _notification = notification;
        }

        public string MessageId { get; }

        public string From { get; }

        public IDictionary<string, string> Data { get; }

        /// <summary>The notification part, or null for a data message.</summary>
        public Notification GetNotification() => _notification;

        public class Notification : Java.Lang.Object
        {
            internal Notification(string title, string body)
            {
                Title = title;
                Body = body;
            }

            public string Title { get; }

            public string Body { get; }
        }
    }
}
