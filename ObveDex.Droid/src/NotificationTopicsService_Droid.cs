/*
 * Keeps the device's push topic subscriptions in step with a topic list fetched for Android.
 * Before subscribing, it unsubscribes from the topics stored last time and from the newly fetched
 * ones. It then subscribes to each new topic and saves the list under the "Topics" key so that the
 * next call can remove them. Errors are printed and not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ObveDex.Core;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.Enums;

namespace ObveDex.Droid
{
    public class NotificationTopicsService_Droid : INotificationTopicsService
    {
        readonly IGetNotificationTopicsService getNotificationTopicsService;

        public NotificationTopicsService_Droid(IGetNotificationTopicsService getNotificationTopicsService)
        {
            this.getNotificationTopicsService = getNotificationTopicsService;
        }

        public async Task SubscribeToTopicsAsync(bool isInternal)
        {
            try
            {
                var topics = await getNotificationTopicsService.RunAsync(DeviceType.Android, isInternal);

                await UnsubscribeToTopicsAsync(topics);

                // A null or empty result leaves the device with no topics but keeps the old stored
                // list, because nothing is saved.
                if (topics?.Any() == true)
                {
                    foreach (var topic in topics)
                        Firebase.Messaging.FirebaseMessaging.Instance.SubscribeToTopic(topic);

                    // Example: fetching [a, b] after [c] was stored unsubscribes c, a and b,
                    // subscribes a and b, and stores [a, b].
                    await StorageRepository.Current.SaveAsync("Topics", topics.ToList());
                }
            }
            catch (Exception e)
            {
                e.Print();
            }
        }

        public async Task UnsubscribeToTopicsAsync(IEnumerable<string> topics)
        {
            try
            {
                var savedTopics = await StorageRepository.Current
                                    .LoadAsync<List<string>>("Topics");

                if(savedTopics?.Any() == true)
                {
                    foreach (var topic in savedTopics)
                        Firebase.Messaging.FirebaseMessaging.Instance.UnsubscribeFromTopic(topic);
                }

                // A topic in both lists is unsubscribed twice before it is subscribed again.
                foreach (var topic in topics)
                    Firebase.Messaging.FirebaseMessaging.Instance.UnsubscribeFromTopic(topic);
            }
            catch (Exception e)
            {
                e.Print();
            }
        }
    }
}
