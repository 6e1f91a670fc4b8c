/*
 * Three spot days relative to today; Yesterday is zero.
 */
namespace ObveDex.Core.Models.Enums;

public enum SpotDayType
{
	Yesterday,
	Today,
	Tomorrow
}
