using System;
using System.Collections.Generic;
using Gartetro.Models.Enums;

namespace Gartetro.Models
{
    /// <summary>
    /// A push message as the app handles it and hands it to the page (messageRecieved).
    /// </summary>
    public class PushNotificationMessageModel
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        public int? Badge { get; set; }
        public Dictionary<string, string> Payload { get; set; } = new Dictionary<string, string>();
        /// <summary>
        /// No notification part: nothing to show, only data for the page.
        /// </summary>
        public bool DataOnly { get; set; }
        public bool HasBeenShown { get; set; }
        public bool ShowOnOpenApp { get; set; }
        public bool WasClicked { get; set; }
        public Uri DeliveryReportCallback { get; set; }
        public Uri ClickDeliveryReportCallback { get; set; }
    }

    /// <summary>
    /// A notification to show on this device; Payload goes on the notification's tap intent.
    /// </summary>
    public class LocalPushNotificationMessageModel
    {
        public LocalPushNotificationMessageModel(string id, string title, string body)
        {
            Id = id;
            Title = title;
            Body = body;
        }

        public string Id { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        public int? Badge { get; set; }
        public Dictionary<string, string> Payload { get; set; } = new Dictionary<string, string>();
    }

    /// <summary>
    /// This device's push token as the page registers it (newPushToken, push_getToken).
    /// </summary>
    public class PushTokenModel
    {
        public PushTokenModel()
        {
        }

        public PushTokenModel(string pushToken, string providerIdentifier, string provider, NotificationFeatures notificationFeatures, string appIdentifier, PushTokenType pushTokenType, NativeAppOS operatingSystem)
        {
            PushToken = pushToken;
            ProviderIdentifier = providerIdentifier;
            Provider = provider;
            NotificationFeatures = notificationFeatures;
            AppIdentifier = appIdentifier;
            PushTokenType = pushTokenType;
            OperatingSystem = operatingSystem;
        }

        public string PushToken { get; set; }
        public string ProviderIdentifier { get; set; }
        public string Provider { get; set; }
        public NotificationFeatures NotificationFeatures { get; set; }
        public string AppIdentifier { get; set; }
        public PushTokenType PushTokenType { get; set; }
        public NativeAppOS OperatingSystem { get; set; }
    }

    public class LocationChangedModel
    {
        public bool IsGpsEnabled { get; set; }
    }
}
