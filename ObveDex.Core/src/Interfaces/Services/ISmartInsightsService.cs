/*
 * Declares the smart insights contract, which mostly works over service item lists. It covers
 * energy categories and a similar-home comparison for a date range, reading, updating and
 * completing the home profile, and listing and updating energy advice. It also offers local load
 * and sync of advice by subscription number, plus consent status. SmartInsightsChanged carries a
 * HomeProfileItem to subscribers.
 */
using ObveDex.Core.Models.AppItems.SmartInsightsItems;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Enums;

namespace ObveDex.Core.Interfaces.Services;

public interface ISmartInsightsService
{
	event EventHandler<HomeProfileItem>? SmartInsightsChanged;
	Task<List<EnergyCategoryItem>> GetEnergyCategoriesAsync(List<ServiceItem> serviceItems, DateTime fromDate, DateTime toDate);
	Task<CompareForecastSimilarHomeItem?> GetCompareForecastSimilarHomeAsync(List<ServiceItem> serviceItems, DateTime fromDate, DateTime toDate);
	Task<HomeProfileItem?> UpdateHomeProfileAsync(List<ServiceItem> serviceItems, HomeProfileItem homeProfileItem);
	Task<HomeProfileItem?> GetHomeProfileAsync(List<ServiceItem> serviceItems);
	/// <summary>
	/// Completion comes back as a nullable int, so null is distinct from zero.
	/// </summary>
	Task<int?> CompletionHomeProfileAsync(List<ServiceItem> serviceItems);
	Task<EnergyAdviceItem?> UpdateEnergyAdviceAsync(List<ServiceItem> serviceItems, string adviceId, EnergyAdviceStatus adviceStatus);
	Task<List<EnergyAdviceItem>?> GetEnergyAdvisorAsync(List<ServiceItem> serviceItems);
	/// <summary>
	/// The subscription number may be null here, whereas the sync call below requires one.
	/// </summary>
	Task<List<EnergyAdviceItem>?> LoadEnergyAdviceItemsAsync(string? subscriptionNr);
	Task SyncEnergyAdviceItemsAsync(string subscriptionNr);
	/// <summary>
	/// Marks advice as seen by a string id, whereas operating info uses an int id.
	/// </summary>
	void MarkEnergyAdviceItemAsSeen(string seenId);
	Task<SIConnectStatusType> GetServiceConnectStatusAsync(List<ServiceItem> serviceItems);
	Task<bool?> SetServiceConsentviceAsync(List<ServiceItem> serviceItems, bool consentviceApproved);

	public void UpdateSmartInsightsData();
}
