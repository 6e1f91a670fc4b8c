/*
 * Two login methods; UserCredentials is zero, so it is the default.
 */
namespace ObveDex.Core.Models.Enums;

public enum LoginMethod
{
	UserCredentials,
	BankId
}
