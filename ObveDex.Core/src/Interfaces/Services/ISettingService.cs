/*
 * A contract with a single method that returns the update interval item asynchronously.
 */
using ObveDex.Core.Models.AppItems.MapItems;

namespace ObveDex.Core.Interfaces.Services;

public interface ISettingService
{
	Task<UpdateIntervalItem> GetUpdateIntervalAsync();
}
