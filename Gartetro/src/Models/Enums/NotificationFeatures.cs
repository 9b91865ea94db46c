/*
 * Bit flags for notification abilities that combine with OR; All joins bits 1, 2, 4 and 8 into 15.
 */
using System;

namespace Gartetro.Models.Enums
{
    [Flags]
    public enum NotificationFeatures
    {
        DefaultPushNotification = 1,
        DataNotification = 2,
        VisibleDataNotification = 4,
        DeliveryReports = 8,
        All = DefaultPushNotification | DataNotification | VisibleDataNotification | DeliveryReports
    }
}
