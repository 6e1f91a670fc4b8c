/*
 * A contract for fetching disturbance items and a summary string, both keyed by app version.
 */
using ObveDex.Core.Models;

namespace ObveDex.Core.Interfaces.Services;

public interface IServerDisturbanceService
{
	Task<List<ServerDisturbanceItem>> GetDataAsync(string appVersion);
	Task<string> FirstTitleAndNumberOfItemsAsync(string appVersion);
}
