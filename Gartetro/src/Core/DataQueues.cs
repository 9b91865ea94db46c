/*
 * Keeps pending push messages and tokens in two public lists for ApplicationEvents to replay.
 * Adding an item first removes any entry with the same message Id, or any equal token string. Each
 * therefore appears at most once, and the newest message object replaces an older one.
 */
using Gartetro.Models;
using System.Collections.Generic;

namespace Gartetro.Core
{
    public class DataQueues
    {
        public List<PushNotificationMessageModel> PushMessageQueue;
        public List<string> PushTokenQueue;
        public DataQueues()
        {
            PushMessageQueue = new List<PushNotificationMessageModel>();
            PushTokenQueue = new List<string>();
        }

        public void AddPushMessage(PushNotificationMessageModel message)
        {
            RemovePushMessage(message);
            PushMessageQueue.Add(message);
        }

        public void RemovePushMessage(PushNotificationMessageModel message)
        {
            PushMessageQueue.RemoveAll(x => x.Id == message.Id);
        }

        public void AddPushToken(string token)
        {
            RemovePushToken(token);
            PushTokenQueue.Add(token);
        }

        public void RemovePushToken(string token)
        {
            PushTokenQueue.RemoveAll(x => x == token);
        }
    }
}
