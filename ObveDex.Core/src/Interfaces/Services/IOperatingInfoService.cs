/*
 * A contract to fetch all operating info items, sync them asynchronously, and mark a single item
 * as seen by its integer id.
 */
using ObveDex.Core.Models.AppItems;

namespace ObveDex.Core.Interfaces.Services;

public interface IOperatingInfoService
{
	Task<List<OperatingInfoItem>> GetAllOperatingInfoAsync();
	Task SyncOperatingInfoAsync();
	void MarkOperatingInfoAsSeen(int id);
}
