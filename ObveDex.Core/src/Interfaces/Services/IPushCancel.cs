/*
 * A contract with one call that cancels a push and returns nothing.
 */
namespace ObveDex.Core.Interfaces.Services;

public interface IPushCancel
{
	void CancelPush();
}
