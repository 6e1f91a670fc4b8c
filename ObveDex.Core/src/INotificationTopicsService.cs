/*
 * Topic subscription contract with bulk and single forms; bulk subscribe takes an internal flag
 * and user settings, bulk unsubscribe takes a topic list, and single calls return a bool.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ObveDex.Core.Models.AppItems;

namespace ObveDex.Core
{
    public interface INotificationTopicsService
    {
        Task SubscribeToTopicsAsync(bool isInternal, NotificationSettingItem userTopicSettings);

        Task UnsubscribeToTopicsAsync(IEnumerable<string> topics);

        Task<bool> SubscribeToTopicAsync(string topic);

        Task<bool> UnsubscribeToTopicAsync(string topic);
    }
}
