/*
 * Notification settings contract: saving takes a topic, its enabled state and the full settings
 * item; loading returns that item type.
 */
using System.Threading.Tasks;
using ObveDex.Core.Models.AppItems;

namespace ObveDex.Core.Interfaces.Services;

public interface INotificationService
{
    Task<bool> SaveNotificationSettings(string topic, bool isEnabled, NotificationSettingItem notificationSettingsItem);

	Task<NotificationSettingItem> GetNotificationValues();
}
