/*
 * Utility kinds; Dummy is zero, so defaults read as Dummy, not UnKnown.
 */
namespace ObveDex.Core.Models.Enums;

public enum UtilityType
{
	Dummy,
	UnKnown,
	All,
	EL,
	EL_EXT,
	KOMM,
	FV,
	FK,
	PE,
	ALLTELE,
	MV,
	PROD
}
