/*
 * Advice statuses; None is zero, so unset values read as None.
 */
namespace ObveDex.Core.Models.Enums;

public enum EnergyAdviceStatus
{
	None,
	Skipped,
	NotRelevant,
	Implemented,
	SaveForLater
}
