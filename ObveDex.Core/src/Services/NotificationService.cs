/*
 * Stores notification preferences locally only after a topic subscribe or unsubscribe call reports
 * success, and returns saved preferences, creating and storing defaults on the first read. Both
 * methods log any exception under the class name and rethrow it.
 */
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;

namespace ObveDex.Core.Services;

public class NotificationService(ILoggerService loggerService, INotificationTopicsService notificationTopicsService) : INotificationService
{
    private readonly ILoggerService loggerService = loggerService;
    private readonly INotificationTopicsService notificationTopicsService = notificationTopicsService;
    /// <summary>
    /// isEnabled chooses between subscribing and unsubscribing. In either case the caller's
    /// settings item is saved as given, and only when the topic call returns true. The result is
    /// that call's outcome, and false leaves the stored settings unchanged.
    /// </summary>
    public async Task<bool> SaveNotificationSettings(string topic, bool isEnabled, NotificationSettingItem notificationSettingsItem)
    {
        try
        {
            bool isFcmCompleted;
            if (isEnabled)
            {
                isFcmCompleted = await notificationTopicsService.SubscribeToTopicAsync(topic);
                if (isFcmCompleted)
                {
                    await StorageRepository.Current.SaveAsync("NotificationSettings", notificationSettingsItem);
                }
            }
            else
            {
                isFcmCompleted = await notificationTopicsService.UnsubscribeToTopicAsync(topic);
                if (isFcmCompleted)
                {
                    await StorageRepository.Current.SaveAsync("NotificationSettings", notificationSettingsItem);
                }
            }

            if (isFcmCompleted) 
            {
                return true;
            }

            return false;
        }
        catch (Exception ex)
        {
            loggerService.LogException(ex, GetType().ToString());
            throw;
        }
    }

    public async Task<NotificationSettingItem?> GetNotificationValues()
    {
        try
        {
            var notificationSettingItems = await StorageRepository.Current.LoadAsync<NotificationSettingItem>("NotificationSettings");
            if (notificationSettingItems is null)
            {
                // Defaults turn both notification kinds on. They are saved so that later reads
                // return the same values instead of building them again.
                var newNotificationSettingItem = new NotificationSettingItem()
                {
                    IsOperatingInfoOn = true,
                    IsMonitorOn = true
                };

                await StorageRepository.Current.SaveAsync("NotificationSettings", newNotificationSettingItem);
                return newNotificationSettingItem;
            }
            return notificationSettingItems;
        }
        catch (Exception ex)
        {
            loggerService.LogException(ex, GetType().ToString());
            throw;
        }
    }
}
