/*
 * Invoice states; Paid is zero, so an unset status reads as Paid.
 */
namespace ObveDex.Core.Models.Enums;

public enum InvoiceStatus
{
	Paid,
	Expired,
	New,
	PartlyPaid,
	Transferred
}
