/*
 * Declares the smart control contract: a JWT fetch, a visibility flag, device listing, device
 * settings, removal, cost-and-savings queries over a date range, onboarding links, and consent
 * status for service items. Subscribers to SmartControlChanged receive the affected DeviceItem.
 */
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.AppItems.SmartControlItems;
using ObveDex.Core.Models.Enums;

namespace ObveDex.Core.Interfaces.Services;

public interface ISmartControlService
{
	event EventHandler<DeviceItem>? SmartControlChanged;
	Task<SmartControlItem?> GetJwtResponseAsync();
	Task<bool> GetShowSmartControlAsync();
	Task<bool> SetDeviceSettingsAsync(DeviceItem deviceItem);
	Task<bool> SetDeviceSPOAsync(DeviceItem deviceItem);
	Task<List<CompatibleManufacturerItem>> GetCompatibleManufacturersAsync();
	Task<List<DeviceItem>> GetDevicesAsync(List<ServiceItem> serviceItems);
	Task<bool> RemoveDeviceAsync(DeviceItem deviceItem);
	Task<string?> GetOnboardingLinkAsync(List<ServiceItem> serviceItems, string manufacturerId);
	Task<DeviceCostAndSavingsItem?> GetDeviceCostAndSavingsAsync(DeviceItem deviceItem, DateTime fromDate, DateTime toDate);
	Task<SIConnectStatusType> GetServiceConnectStatusAsync(List<ServiceItem> serviceItems);
	/// <summary>
	/// The result is a nullable bool, so null is a third outcome alongside true and false.
	/// </summary>
	Task<bool?> SetServiceConsentviceAsync(List<ServiceItem> serviceItems, bool consentviceApproved);

	/// <summary>
	/// This call is synchronous and returns nothing, so callers can't await any work it starts.
	/// </summary>
	public void UpdateSmartControlData();
}
