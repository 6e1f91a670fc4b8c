/*
 * Holds the monitor and operating info notification toggles, both on by default.
 */
namespace ObveDex.Core.Models.AppItems;

public class NotificationSettingItem
{
	public bool IsMonitorOn { get; set; } = true;
	public bool IsOperatingInfoOn { get; set; } = true;
}
