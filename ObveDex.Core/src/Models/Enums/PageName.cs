/*
 * Page targets; Error is zero, so unset values read as Error.
 */
namespace ObveDex.Core.Models.Enums;

public enum PageName
{
	Error,
	SpotPricePage,
	InvoicesPage,
	SmartControlPage,
	OnOffWidget,
	ConsumptionPage,
	ServicesPageEl,
	ServicesPageFjarrvarme,
	ServicesPageProduction
}
