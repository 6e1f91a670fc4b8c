/*
 * A contract that returns the current weather for a given subscription item asynchronously.
 */
using ObveDex.Core.Models.AppItems;

namespace ObveDex.Core.Interfaces.Services;

public interface IWeatherService
{
	Task<CurrentWeatherYrNoItem> GetCurrentWeatherYrNo(SubscriptionItem subscriptionItem);
}
