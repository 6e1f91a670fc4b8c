/*
 * Declares spot price queries by area code, optionally by period and date, plus a cached load that
 * may return null and a sync call.
 */
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Enums;

namespace ObveDex.Core.Interfaces.Services;

public interface ISpotPricesService
{
	Task<List<SpotHourItem>> GetNordPoolSpotHourItemsAsync(string elAreaCode);
	Task<List<NordPoolSpotPricesItem>> GetNordPoolSpotPricesAsync();
	Task<List<NordPoolSpotPricesItem>?> LoadAllCachedNordPoolSpotPricesAsync();
	Task SyncNordPoolSpotPricesAsync();
	/// <summary>
	/// This is an overload of the parameterless GetNordPoolSpotPricesAsync; the parameter list, not
	/// the name, selects it, and it returns hour items.
	/// </summary>
	Task<List<SpotHourItem>> GetNordPoolSpotPricesAsync(string elAreaCode, PeriodType periodType, DateTime date);
}
