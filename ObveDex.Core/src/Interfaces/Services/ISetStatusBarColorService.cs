/*
 * A contract with two parameterless calls, one for the light theme and one for the dark theme.
 */
namespace ObveDex.Core.Interfaces.Services;

public interface ISetStatusBarColorService
{
	void SetLightTheme();
	void SetDarkTheme();
}
