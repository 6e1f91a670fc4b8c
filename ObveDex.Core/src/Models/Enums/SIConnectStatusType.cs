/*
 * Returned by both consent status calls; NoService is zero.
 */
namespace ObveDex.Core.Models.Enums;

public enum SIConnectStatusType
{
	NoService,
	NotApproved,
	ApprovedNoData,
	Approved
}
