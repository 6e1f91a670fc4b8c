/*
 * A contract to open settings and to ask whether BankId can be opened.
 */
namespace ObveDex.Core.Interfaces.Services;

public interface ISettingsService
{
	void OpenSettings();

	bool CanOpenBankId();
}
