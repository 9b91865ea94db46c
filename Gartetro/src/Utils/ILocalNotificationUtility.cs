/*
 * Contract to send a local push message and to set or clear the badge count.
 */
using Gartetro.Models;

namespace Gartetro.Utils
{
    public interface ILocalNotificationUtility
    {
        void SendLocalPush(LocalPushNotificationMessageModel message);

        void ClearBadge();
        
        void SetBadge(int badgeNumber);
    }
}
