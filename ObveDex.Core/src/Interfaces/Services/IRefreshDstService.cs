/*
 * A contract to run a refresh, plus a renewal attempt that reports success as a bool.
 */
namespace ObveDex.Core.Interfaces.Services;

public interface IRefreshDstService
{
	void Run();
	Task<bool> TryRenewAsync();
}
