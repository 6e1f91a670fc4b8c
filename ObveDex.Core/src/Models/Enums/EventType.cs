/*
 * Five event kinds; OperatingInfo is zero, so it is the default value.
 */
namespace ObveDex.Core.Models.Enums;

public enum EventType
{
	OperatingInfo,
	Monitor,
	Insights,
	EnergyAdvice,
	Anomalies
}
