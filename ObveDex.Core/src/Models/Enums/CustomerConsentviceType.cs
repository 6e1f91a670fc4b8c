/*
 * Consent kinds; NotSet is zero, followed by checkbox and BankId signing.
 */
namespace ObveDex.Core.Models.Enums;

public enum  CustomerConsentviceType
{
	NotSet,
	Checkbox,
	BankIdSign
}
