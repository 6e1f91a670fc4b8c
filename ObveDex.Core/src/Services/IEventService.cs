/*
 * A contract with one async call that syncs events.
 */
namespace ObveDex.Core.Services;

public interface IEventService
{
	Task SyncEvents();
}
