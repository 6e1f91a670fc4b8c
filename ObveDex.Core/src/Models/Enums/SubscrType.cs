/*
 * Subscription kinds; UnKnown is zero, so it is the default value.
 */
namespace ObveDex.Core.Models.Enums;

public enum SubscrType
{
	UnKnown,
	EL,
	FV,
	KOMM,
	PE,
	MV,
	FK,
	PROD
}
