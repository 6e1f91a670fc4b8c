/*
 * Keeps the device's Firebase topic subscriptions in line with the user's notification settings
 * and registers the push token with the backend. SubscribeToTopicsAsync fetches the Android topic
 * names, picks those that match enabled settings, clears every stored and fetched subscription,
 * subscribes the chosen ones and stores the fetched list under the "Topics" key. That stored list
 * is what both unsubscribe methods read later, so a later clean-up can reach topics the backend no
 * longer returns. Every method prints and swallows exceptions instead of throwing.
 */
#if ANDROID
using Firebase.Messaging;
#endif


using Plugin.Firebase.CloudMessaging;

using ObveDex.Core;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using DeviceType = ObveDex.Core.Models.Enums.DeviceType;

namespace ObveDex.Maui.Platform.Services
{
    public class NotificationTopicsService : INotificationTopicsService
    {
        readonly IGetNotificationTopicsService _getNotificationTopicsService;
        public NotificationTopicsService(IGetNotificationTopicsService getNotificationTopicsService)
        {
            _getNotificationTopicsService = getNotificationTopicsService;
        }

        public async Task SubscribeToTopicsAsync(bool isInternal, NotificationSettingItem userTopicSettings)
        {
            try
            {
                IEnumerable<string> topics = await _getNotificationTopicsService.RunAsync(DeviceType.Android, isInternal);
                List<string> topicsToListen = SortSubscribeList(topics, userTopicSettings);

                // Clears both the previously stored topics and every topic just fetched, leaving
                // only the chosen ones to be added below.
                await UnsubscribeToTopicsAsync(topics);

                if (topicsToListen?.Any() == true)
                {
                    foreach (string topic in topicsToListen)
                    {
#if ANDROID
                        FirebaseMessaging.Instance.SubscribeToTopic(topic);
#else
                        await CrossFirebaseCloudMessaging.Current.SubscribeToTopicAsync(topic);
#endif
                    }

                    // Saves the full fetched list, not just the chosen topics, and only when at
                    // least one topic was chosen.
                    await StorageRepository.Current.SaveAsync("Topics", topics.ToList());
                }

                //Skickar pushnotifikations info till backend.
                await CrossFirebaseCloudMessaging.Current.CheckIfValidAsync();
                var token = await CrossFirebaseCloudMessaging.Current.GetTokenAsync();

                // The token is sent together with the device model; a null or empty token skips
                // the upload.
                if(!string.IsNullOrEmpty(token))
                    await _getNotificationTopicsService.SendDeviceInfo(token.ToString(), DeviceType.Android, Microsoft.Maui.Devices.DeviceInfo.Model);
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
                var oldTopics = await StorageRepository.Current.LoadAsync<List<string>>("Topics");
                if (oldTopics?.Any() == true)
                {
                    foreach (var oldTopic in oldTopics)
                    {
#if ANDROID
                        FirebaseMessaging.Instance.UnsubscribeFromTopic(oldTopic);
#else
                        await CrossFirebaseCloudMessaging.Current.UnsubscribeFromTopicAsync(oldTopic);
#endif
                    }
                }
                
                foreach (string topic in topics)
                {
#if ANDROID
                    FirebaseMessaging.Instance.UnsubscribeFromTopic(topic);
#else
                    await CrossFirebaseCloudMessaging.Current.UnsubscribeFromTopicAsync(topic);
#endif
                }
            }
            catch (Exception e)
            {
                e.Print();
            }
        }

        public async Task<bool> SubscribeToTopicAsync(string topic)
        {
            try
            {
                IEnumerable<string> topics = await _getNotificationTopicsService.RunAsync(DeviceType.Android, true);
                // Picks the first internal topic whose name ends with the given text, compared
                // case-insensitively; for example "News" matches "app_news".
                string selectedTopic = topics.Where(i => i.ToLower().EndsWith(topic.ToLower())).FirstOrDefault();
                if (!String.IsNullOrEmpty(selectedTopic))
                {
#if ANDROID
                    FirebaseMessaging.Instance.SubscribeToTopic(selectedTopic);
#else
                    await CrossFirebaseCloudMessaging.Current.SubscribeToTopicAsync(selectedTopic);
#endif
                    // Stores the whole fetched list, so a later UnsubscribeToTopicAsync can find
                    // this topic by its suffix.
                    await StorageRepository.Current.SaveAsync("Topics", topics.ToList());
                    return true;
                }
            }
            catch (Exception e)
            {
                e.Print();
            }
            return false;
        }

        public async Task<bool> UnsubscribeToTopicAsync(string topic)
        {
            try
            {
                var oldTopics = await StorageRepository.Current.LoadAsync<List<string>>("Topics");
                if (oldTopics?.Any() == true)
                {
                    string oldTopic = oldTopics.Where(i => i.ToLower().EndsWith(topic.ToLower())).FirstOrDefault();
                    if(!string.IsNullOrEmpty(oldTopic))
                    {
#if ANDROID
                        FirebaseMessaging.Instance.UnsubscribeFromTopic(oldTopic);
#else
                        await CrossFirebaseCloudMessaging.Current.UnsubscribeFromTopicAsync(oldTopic);
#endif
                    }
                }
                // Returns true whether or not a stored topic matched; false only when an exception
                // was caught.
                return true;
            }
            catch (Exception e)
            {
                e.Print();
            }
            return false;
        }

        /// <summary>
        /// Maps each enabled setting to the first topic whose lowercased name ends with its suffix:
        /// IsOperatingInfoOn to "driftinfo", IsMonitorOn to "bevakning". With both on and topics
        /// ["a_driftinfo", "a_bevakning"], the result holds both names in that order; a setting
        /// with no matching topic adds nothing.
        /// </summary>
        public List<string> SortSubscribeList(IEnumerable<string> topics, NotificationSettingItem notificationSettingsItem)
        {
            List<string> listOfChoosenTopics = new List<string>();
            
            if (notificationSettingsItem.IsOperatingInfoOn)
            {
                string topic = topics.Where(i => i.ToLower().EndsWith("driftinfo")).FirstOrDefault();
                if (!String.IsNullOrEmpty(topic))
                {
                    listOfChoosenTopics.Add(topic);
                }
            }

            if (notificationSettingsItem.IsMonitorOn)
            {
                string topic = topics.Where(i => i.ToLower().EndsWith("bevakning")).FirstOrDefault();
                if (!String.IsNullOrEmpty(topic))
                {
                    listOfChoosenTopics.Add(topic);
                }
            }
            
            return listOfChoosenTopics;
        }
    }
}
