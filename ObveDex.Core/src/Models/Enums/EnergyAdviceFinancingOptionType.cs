/*
 * Financing options for advice; None is zero, so it is the default.
 */
namespace ObveDex.Core.Models.Enums;

public enum EnergyAdviceFinancingOptionType
{
	None,
	Financing,
	Subsidy
}
