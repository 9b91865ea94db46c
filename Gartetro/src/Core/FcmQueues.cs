/*
 * Keeps two in-memory lists, one of push messages matched by Id and one of token strings. Each add
 * first removes any matching entry, so adding through these methods leaves no duplicates and puts
 * the newest copy last.
 */
using System.Collections.Generic;
using Gartetro.Models;

namespace Gartetro.Core
{
    public class FcmQueues
    {
        public List<PushNotificationMessageModel> PushMessageQueue;
        public List<string> PushTokenQueue;

        public FcmQueues()
        {
            PushMessageQueue = new List<PushNotificationMessageModel>();
            PushTokenQueue = new List<string>();
        }

        public void AddPushMessage(PushNotificationMessageModel message)
        {
            // Removing the old entry first means a re-added message with an existing Id moves to
            // the end of the queue.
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
            // Tokens are matched by ordinal string equality, so tokens that differ only in case
            // are kept as separate entries.
            PushTokenQueue.RemoveAll(x => x == token);
        }
    }
}
