/*
 * Error codes grouped into explicit numeric ranges: general codes first, lookups and option errors
 * in the teens and at 20, signing in the 30s, login in the 40s, smart control in the 600s and
 * smart insights in the 700s.
 */
namespace ObveDex.Core.Models.Enums;

public enum ErrorCodeType
{
	/// <summary>
	/// NotSet through CommunicationError take the implicit values 0 to 4.
	/// </summary>
	NotSet,
	DSTException,
	Timeout,
	TecnicalIssue,
	CommunicationError,

	ObjectNotFound = 10,
	InvoiceNotFound = 11,
	NotFound = 12,
	NotValidOption = 20,

	SignPersonnrNotValidOnCustomer = 30,
	SignFailed = 31,
	SignCancelled = 32,
	UnknownSignError = 33,

	IdentificationAlreadyInProgress = 40,
	AuthCannotBeCompleted = 41,
	UserDidNotCompleteAuth = 42,
	UnknownLoginError = 43,
	Cancelled = 44,

	Unknown = 400,
	BadRequest = 412,

	// SmartControl
	SmartControlServerNotResponding = 600,
	SmartControlError = 601,
	SmartControlSubscriptionNotValid = 602,

	// SmartInsights
	SmartInsightsError = 700,
	SmartInsightsSubscriptionNotValid = 701,
	SmartInsightsHomeProfileIncomplete = 702,
	SmartInsightsNotEnoughContributers = 703,
	SmartInsightsNoMatchingGroup = 704,
	SmartInsightsNotEnoughData = 705,
	/// <summary>
	/// This value jumps to 710, leaving a gap after 705.
	/// </summary>
	SmartInsightsServerNotResponding = 710
}
