// Stand-in for AndroidX Core's NotificationCompat (AndroidX.Core.App): builds an
// Android.App.Notification with the setters the app calls, and BigTextStyle. The text goes in the
// notification's extras under the platform's keys (android.title, android.text, android.bigText,
// android.title.big), as on Android.
using Android.App;
using Android.Content;

namespace AndroidX.Core.App
{
    public class NotificationCompat : Java.Lang.Object
    {
        public const int PriorityHigh = 1;

        private const string ExtraTitle = Notification.ExtraTitle;
        private const string ExtraText = Notification.ExtraText;
        private const string ExtraBigText = Notification.ExtraBigText;
        private const string ExtraTitleBig = "android.title.big";

        public abstract class Style : Java.Lang.Object
        {
            internal abstract void Apply(Android.OS.Bundle extras);
        }

        public class BigTextStyle : Style
        {
            private string _bigText;
            private string _bigContentTitle;

            public BigTextStyle BigText(string text)
            {
                _bigText = text;
                return this;
            }

            public BigTextStyle SetBigContentTitle(string title)
            {
                _bigContentTitle = title;
                return this;
            }

            internal override void Apply(Android.OS.Bundle extras)
            {
                if (_bigText != null)
                    extras.PutString(ExtraBigText, _bigText);
                if (_bigContentTitle != null)
                    extras.PutString(ExtraTitleBig, _bigContentTitle);
            }
        }

        public class Builder : Java.Lang.Object
        {
            private readonly string _channelId;
            private bool _autoCancel;
            private PendingIntent _contentIntent;
            private PendingIntent _fullScreenIntent;
            private bool _fullScreenHighPriority;
            private string _contentTitle;
            private string _contentText;
            private Style _style;
            private int _smallIcon;
            private int _defaults;
            private int _priority;
            private int _number;

            /// <summary>
            /// The context is not kept in this stub, unlike AndroidX, whose builder stores it.
            /// </summary>
            public Builder(Context context, string channelId)
            {
                _channelId = channelId;
            }

            public Builder SetAutoCancel(bool autoCancel)
            {
                _autoCancel = autoCancel;
                return this;
            }

            public Builder SetContentIntent(PendingIntent intent)
            {
                _contentIntent = intent;
                return this;
            }

            public Builder SetFullScreenIntent(PendingIntent intent, bool highPriority)
            {
                _fullScreenIntent = intent;
                _fullScreenHighPriority = highPriority;
                return this;
            }

            public Builder SetContentTitle(string title)
            {
                _contentTitle = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                _contentText = text;
                return this;
            }

            public Builder SetStyle(Style style)
            {
                _style = style;
                return this;
            }

            public Builder SetSmallIcon(int icon)
            {
                _smallIcon = icon;
                return this;
            }

            public Builder SetDefaults(int defaults)
            {
                _defaults = defaults;
                return this;
            }

            public Builder SetPriority(int priority)
            {
                _priority = priority;
                return this;
            }

            public Builder SetNumber(int number)
            {
                _number = number;
                return this;
            }

            public Notification Build()
            {
                var extras = new Android.OS.Bundle();
                if (_contentTitle != null)
                    extras.PutString(ExtraTitle, _contentTitle);
                if (_contentText != null)
                    extras.PutString(ExtraText, _contentText);
                _style?.Apply(extras);

                // No posting time is set here, unlike AndroidX, which stamps the notification's
                // When with the current time when the builder is made.
                return new Notification
                {
                    ChannelId = _channelId,
                    Icon = _smallIcon,
                    Extras = extras,
                    Number = _number,
                    ContentIntent = _contentIntent,
                    FullScreenIntent = _fullScreenIntent,
                    Flags = (_autoCancel ? NotificationFlags.AutoCancel : 0) | (_fullScreenHighPriority ? NotificationFlags.HighPriority : 0),
                    Defaults = (NotificationDefaults)_defaults,
                    Priority = _priority
                };
            }
        }
    }
}
