/*
 * Advice kinds; None is zero, followed by a tip or an upgrade.
 */
namespace ObveDex.Core.Models.Enums;

public enum EnergyAdviceType
{
	None,
	EnergyTip,
	Upgrade
}
