/*
 * Periods ordered from hour to year; Hour is zero, so it is the default.
 */
namespace ObveDex.Core.Models.Enums;

public enum PeriodType
{
	Hour,
	SimpleHour,
	Day,
	Month,
	Year
}
